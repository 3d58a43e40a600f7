/*
 * Computes a 256-bit digest of a byte stream, following the step structure of the GOST R 34.11-94
 * hash. Input is cut into 32-byte blocks; each block is added into a running 256-bit sum and fed
 * through a compression step that updates an 8-word chaining value. A caller runs ohash to reset
 * the state or to copy another instance, then whash any number of times, then chash once to pad
 * the last partial block, compress the bit length and then the sum, and write 32 output bytes. The
 * compression step ss_hash does three things in turn: it derives four keys from the block and
 * chaining value (gen_key with aU, aV, plusgk and pluspn), encrypts the chaining value's four
 * 64-bit quarters with a 32-round table cipher (cry_pz over pzh), and mixes the result with a
 * 16-bit shift register (reg_zdw). All work arrays are instance fields reused on every call, so
 * calls on one instance share them.
 */
namespace obveza.Vcpia2
{
	/// <summary>
	/// Holds the whole hashing state between calls; every array field is null until ohash() runs,
	/// so whash or chash on a fresh instance throws NullReferenceException.
	/// </summary>
	public class CryptoServerGostHash
	{
		/// <summary>
		/// Count of input bytes waiting in mm_hash, kept in 0..31 between calls; chash reads it to
		/// decide whether a padded final block is needed.
		/// </summary>
		private int i_hash;
		/// <summary>
		/// Total bytes passed to whash since the last reset; chash multiplies it by 8 in place to
		/// get the bit length it hashes.
		/// </summary>
		private long n_hash;

		/// <summary>
		/// Chaining value of eight 32-bit words, all zero after ohash; ss_hash rewrites it in place
		/// for each block and chash writes it out as the digest.
		/// </summary>
		private int[] hh_hash;
		/// <summary>
		/// Block buffer holding one byte value (0..255) per element, not packed; only indices below
		/// i_hash hold live input.
		/// </summary>
		private int[] mm_hash;
		/// <summary>
		/// Running sum of every packed block as a 256-bit number, word 0 least significant, kept by
		/// add_l modulo 2^256; chash compresses it last.
		/// </summary>
		private int[] sig_hash;
		/// <summary>
		/// The current 32-byte block packed into eight little-endian words; chash also reuses it
		/// for the length block.
		/// </summary>
		private int[] __mm_hash;

		/// <summary>
		/// One-element arrays that let pzh update both 32-bit halves of a block in place; __edx
		/// starts with the even word of a chaining-value pair, __ecx with the odd word.
		/// </summary>
		private int[] __edx;
		private int[] __ecx;
		/// <summary>
		/// Work window for gen_key: 14 words, so the chaining value plus three two-word extensions
		/// from aU fit; it is read at offsets 0, 2, 4 and 6.
		/// </summary>
		private int[] __u;
		/// <summary>
		/// Work window for gen_key: the block plus twelve words appended by aV, read at offsets 0,
		/// 4, 8 and 12, so each key sees the block advanced two more steps.
		/// </summary>
		private int[] __v;
		/// <summary>
		/// Register for reg_zdw: cry_pz fills the first sixteen 16-bit words, and the shift steps
		/// append words up to index 89, which is 74 steps in all.
		/// </summary>
		private int[] __s;
		/// <summary>
		/// Four 8-word keys laid end to end at offsets 0, 8, 16 and 24, written by gen_key and read
		/// by cry_pz.
		/// </summary>
		private int[] __k;

		/// <summary>
		/// Four rows of 256 entries each; pzh indexes row r with byte r of a round sum, the low
		/// byte going to row 0, and XORs the four picked entries into the other half of the block.
		/// </summary>
		private static int[,] uzhe = new int[,] {{
			 184320, 172032, 174080, 176128, 180224, 165888, 169984, 178176,
			190464, 188416, 192512, 163840, 182272, 167936, 186368, 194560,
			512000, 499712, 501760, 503808, 507904, 493568, 497664, 505856,
			518144, 516096, 520192, 491520, 509952, 495616, 514048, 522240,
			151552, 139264, 141312, 143360, 147456, 133120, 137216, 145408,
			157696, 155648, 159744, 131072, 149504, 135168, 153600, 161792,
			20480, 8192, 10240, 12288, 16384, 2048, 6144, 14336,
			26624, 24576, 28672, 0, 18432, 4096, 22528, 30720,
			86016, 73728, 75776, 77824, 81920, 67584, 71680, 79872,
			92160, 90112, 94208, 65536, 83968, 69632, 88064, 96256,
			446464, 434176, 436224, 438272, 442368, 428032, 432128, 440320,
			452608, 450560, 454656, 425984, 444416, 430080, 448512, 456704,
			380928, 368640, 370688, 372736, 376832, 362496, 366592, 374784,
			387072, 385024, 389120, 360448, 378880, 364544, 382976, 391168,
			315392, 303104, 305152, 307200, 311296, 296960, 301056, 309248,
			321536, 319488, 323584, 294912, 313344, 299008, 317440, 325632,
			53248, 40960, 43008, 45056, 49152, 34816, 38912, 47104,
			59392, 57344, 61440, 32768, 51200, 36864, 55296, 63488,
			249856, 237568, 239616, 241664, 245760, 231424, 235520, 243712,
			256000, 253952, 258048, 229376, 247808, 233472, 251904, 260096,
			217088, 204800, 206848, 208896, 212992, 198656, 202752, 210944,
			223232, 221184, 225280, 196608, 215040, 200704, 219136, 227328,
			118784, 106496, 108544, 110592, 114688, 100352, 104448, 112640,
			124928, 122880, 126976, 98304, 116736, 102400, 120832, 129024,
			413696, 401408, 403456, 405504, 409600, 395264, 399360, 407552,
			419840, 417792, 421888, 393216, 411648, 397312, 415744, 423936,
			479232, 466944, 468992, 471040, 475136, 460800, 464896, 473088,
			485376, 483328, 487424, 458752, 477184, 462848, 481280, 489472,
			348160, 335872, 337920, 339968, 344064, 329728, 333824, 342016,
			354304, 352256, 356352, 327680, 346112, 331776, 350208, 358400,
			282624, 270336, 272384, 274432, 278528, 264192, 268288, 276480,
			288768, 286720, 290816, 262144, 280576, 266240, 284672, 292864}, {
                37224448, 41418752, 39845888, 40894464, 38273024, 35651584, 34078720, 33554432,
                35127296, 39321600, 36175872, 34603008, 36700160, 38797312, 37748736, 40370176,
                87556096, 91750400, 90177536, 91226112, 88604672, 85983232, 84410368, 83886080,
                85458944, 89653248, 86507520, 84934656, 87031808, 89128960, 88080384, 90701824,
                62390272, 66584576, 65011712, 66060288, 63438848, 60817408, 59244544, 58720256,
                60293120, 64487424, 61341696, 59768832, 61865984, 63963136, 62914560, 65536000,
                104333312, 108527616, 106954752, 108003328, 105381888, 102760448, 101187584, 100663296,
                102236160, 106430464, 103284736, 101711872, 103809024, 105906176, 104857600, 107479040,
                3670016, 7864320, 6291456, 7340032, 4718592, 2097152, 524288, 0,
                1572864, 5767168, 2621440, 1048576, 3145728, 5242880, 4194304, 6815744,
                129499136, 133693440, 132120576, 133169152, 130547712, 127926272, 126353408, 125829120,
                127401984, 131596288, 128450560, 126877696, 128974848, 131072000, 130023424, 132644864,
                20447232, 24641536, 23068672, 24117248, 21495808, 18874368, 17301504, 16777216,
                18350080, 22544384, 19398656, 17825792, 19922944, 22020096, 20971520, 23592960,
                70778880, 74973184, 73400320, 74448896, 71827456, 69206016, 67633152, 67108864,
                68681728, 72876032, 69730304, 68157440, 70254592, 72351744, 71303168, 73924608,
                121110528, 125304832, 123731968, 124780544, 122159104, 119537664, 117964800, 117440512,
                119013376, 123207680, 120061952, 118489088, 120586240, 122683392, 121634816, 124256256,
                12058624, 16252928, 14680064, 15728640, 13107200, 10485760, 8912896, 8388608,
                9961472, 14155776, 11010048, 9437184, 11534336, 13631488, 12582912, 15204352,
                54001664, 58195968, 56623104, 57671680, 55050240, 52428800, 50855936, 50331648,
                51904512, 56098816, 52953088, 51380224, 53477376, 55574528, 54525952, 57147392,
                45613056, 49807360, 48234496, 49283072, 46661632, 44040192, 42467328, 41943040,
                43515904, 47710208, 44564480, 42991616, 45088768, 47185920, 46137344, 48758784,
                112721920, 116916224, 115343360, 116391936, 113770496, 111149056, 109576192, 109051904,
                110624768, 114819072, 111673344, 110100480, 112197632, 114294784, 113246208, 115867648,
                95944704, 100139008, 98566144, 99614720, 96993280, 94371840, 92798976, 92274688,
                93847552, 98041856, 94896128, 93323264, 95420416, 97517568, 96468992, 99090432,
                79167488, 83361792, 81788928, 82837504, 80216064, 77594624, 76021760, 75497472,
                77070336, 81264640, 78118912, 76546048, 78643200, 80740352, 79691776, 82313216,
                28835840, 33030144, 31457280, 32505856, 29884416, 27262976, 25690112, 25165824,
                26738688, 30932992, 27787264, 26214400, 28311552, 30408704, 29360128, 31981568}, {
                -1207959549, -1342177277, -1610612733, -671088637, -939524093, -536870909, -1879048189, -805306365,
                -2013265917, -1073741821, -2147483645, -268435453, -134217725, -402653181, -1744830461, -1476395005,
                939524099, 805306371, 536870915, 1476395011, 1207959555, 1610612739, 268435459, 1342177283,
                134217731, 1073741827, 3, 1879048195, 2013265923, 1744830467, 402653187, 671088643,
                939524097, 805306369, 536870913, 1476395009, 1207959553, 1610612737, 268435457, 1342177281,
                134217729, 1073741825, 1, 1879048193, 2013265921, 1744830465, 402653185, 671088641,
                939524098, 805306370, 536870914, 1476395010, 1207959554, 1610612738, 268435458, 1342177282,
                134217730, 1073741826, 2, 1879048194, 2013265922, 1744830466, 402653186, 671088642,
                -1207959546, -1342177274, -1610612730, -671088634, -939524090, -536870906, -1879048186, -805306362,
                -2013265914, -1073741818, -2147483642, -268435450, -134217722, -402653178, -1744830458, -1476395002,
                -1207959548, -1342177276, -1610612732, -671088636, -939524092, -536870908, -1879048188, -805306364,
                -2013265916, -1073741820, -2147483644, -268435452, -134217724, -402653180, -1744830460, -1476395004,
                -1207959545, -1342177273, -1610612729, -671088633, -939524089, -536870905, -1879048185, -805306361,
                -2013265913, -1073741817, -2147483641, -268435449, -134217721, -402653177, -1744830457, -1476395001,
                939524096, 805306368, 536870912, 1476395008, 1207959552, 1610612736, 268435456, 1342177280,
                134217728, 1073741824, 0, 1879048192, 2013265920, 1744830464, 402653184, 671088640,
                939524101, 805306373, 536870917, 1476395013, 1207959557, 1610612741, 268435461, 1342177285,
                134217733, 1073741829, 5, 1879048197, 2013265925, 1744830469, 402653189, 671088645,
                -1207959552, -1342177280, -1610612736, -671088640, -939524096, -536870912, -1879048192, -805306368,
                -2013265920, -1073741824, -2147483648, -268435456, -134217728, -402653184, -1744830464, -1476395008,
                -1207959550, -1342177278, -1610612734, -671088638, -939524094, -536870910, -1879048190, -805306366,
                -2013265918, -1073741822, -2147483646, -268435454, -134217726, -402653182, -1744830462, -1476395006,
                -1207959547, -1342177275, -1610612731, -671088635, -939524091, -536870907, -1879048187, -805306363,
                -2013265915, -1073741819, -2147483643, -268435451, -134217723, -402653179, -1744830459, -1476395003,
                939524100, 805306372, 536870916, 1476395012, 1207959556, 1610612740, 268435460, 1342177284,
                134217732, 1073741828, 4, 1879048196, 2013265924, 1744830468, 402653188, 671088644,
                939524103, 805306375, 536870919, 1476395015, 1207959559, 1610612743, 268435463, 1342177287,
                134217735, 1073741831, 7, 1879048199, 2013265927, 1744830471, 402653191, 671088647,
                939524102, 805306374, 536870918, 1476395014, 1207959558, 1610612742, 268435462, 1342177286,
                134217734, 1073741830, 6, 1879048198, 2013265926, 1744830470, 402653190, 671088646,
                -1207959551, -1342177279, -1610612735, -671088639, -939524095, -536870911, -1879048191, -805306367,
                -2013265919, -1073741823, -2147483647, -268435455, -134217727, -402653183, -1744830463, -1476395007}, {
                232, 240, 160, 136, 184, 128, 168, 208, 152, 224, 192, 248, 176, 144, 200, 216,
                488, 496, 416, 392, 440, 384, 424, 464, 408, 480, 448, 504, 432, 400, 456, 472,
                1384, 1392, 1312, 1288, 1336, 1280, 1320, 1360, 1304, 1376, 1344, 1400, 1328, 1296, 1352, 1368,
                1256, 1264, 1184, 1160, 1208, 1152, 1192, 1232, 1176, 1248, 1216, 1272, 1200, 1168, 1224, 1240,
                744, 752, 672, 648, 696, 640, 680, 720, 664, 736, 704, 760, 688, 656, 712, 728,
                1512, 1520, 1440, 1416, 1464, 1408, 1448, 1488, 1432, 1504, 1472, 1528, 1456, 1424, 1480, 1496,
                616, 624, 544, 520, 568, 512, 552, 592, 536, 608, 576, 632, 560, 528, 584, 600,
                2024, 2032, 1952, 1928, 1976, 1920, 1960, 2000, 1944, 2016, 1984, 2040, 1968, 1936, 1992, 2008,
                1128, 1136, 1056, 1032, 1080, 1024, 1064, 1104, 1048, 1120, 1088, 1144, 1072, 1040, 1096, 1112,
                872, 880, 800, 776, 824, 768, 808, 848, 792, 864, 832, 888, 816, 784, 840, 856,
                1000, 1008, 928, 904, 952, 896, 936, 976, 920, 992, 960, 1016, 944, 912, 968, 984,
                1896, 1904, 1824, 1800, 1848, 1792, 1832, 1872, 1816, 1888, 1856, 1912, 1840, 1808, 1864, 1880,
                1768, 1776, 1696, 1672, 1720, 1664, 1704, 1744, 1688, 1760, 1728, 1784, 1712, 1680, 1736, 1752,
                104, 112, 32, 8, 56, 0, 40, 80, 24, 96, 64, 120, 48, 16, 72, 88,
                360, 368, 288, 264, 312, 256, 296, 336, 280, 352, 320, 376, 304, 272, 328, 344,
                1640, 1648, 1568, 1544, 1592, 1536, 1576, 1616, 1560, 1632, 1600, 1656, 1584, 1552, 1608, 1624
            }
        };

        /// <summary>
        /// Encrypts one 64-bit block held in edx and ecx with key words key[keyo..keyo+7] over 32
        /// rounds that alternate direction: odd rounds update ecx from edx, even rounds update edx
        /// from ecx. Each round adds a key word to one half, splits the sum into four bytes, and
        /// XORs the four uzhe lookups into the other half. Key words run 0..7 three times and then
        /// 7..0 once, so round 25 uses word 7 and round 32 uses word 0.
        /// </summary>
        private void pzh(int[] key, int keyo, int[] edx, int[] ecx)
        {
            // These locals only hold byte indices for the current round; reusing them across
            // rounds carries no state forward.
            int k, m, n, k2, m2, n2, k3, m3, n3;

            // Round 1: edx plus key word 0 selects the entries that change ecx. The sum wraps
            // modulo 2^32 as int addition does in an unchecked context.
            int eh = edx[0] + key[0 + keyo];
            // The mask after each shift is needed because >> on int is arithmetic, so without &
            // 255 a negative sum would give an index outside 0..255.
            k = (eh & 255); m = ((eh >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((eh >> 16) & 255); k2 = ((eh >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            int em = ecx[0] + key[1 + keyo];
            m = (em & 255); n = ((em >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((em >> 16) & 255); m2 = ((em >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
            int er = edx[0] + key[2 + keyo];
            n = (er & 255); k = ((er >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, n];
            ecx[0] = ecx[0] ^ uzhe[1, k];
            m = ((er >> 16) & 255); n2 = ((er >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, m];
            ecx[0] = ecx[0] ^ uzhe[3, n2];
            int ew = ecx[0] + key[3 + keyo];
            k = (ew & 255); m = ((ew >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, k];
            edx[0] = edx[0] ^ uzhe[1, m];
            n = ((ew >> 16) & 255); k3 = ((ew >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, n];
            edx[0] = edx[0] ^ uzhe[3, k3];
            int fb = edx[0] + key[4 + keyo];
            m = (fb & 255); n = ((fb >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, m];
            ecx[0] = ecx[0] ^ uzhe[1, n];
            k = ((fb >> 16) & 255); m3 = ((fb >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, k];
            ecx[0] = ecx[0] ^ uzhe[3, m3];
            int fg = ecx[0] + key[5 + keyo];
            n = (fg & 255); k = ((fg >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, n];
            edx[0] = edx[0] ^ uzhe[1, k];
            m = ((fg >> 16) & 255); n3 = ((fg >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, m];
            edx[0] = edx[0] ^ uzhe[3, n3];
            int fl = edx[0] + key[6 + keyo];
            k = (fl & 255); m = ((fl >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((fl >> 16) & 255); k2 = ((fl >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            int fq = ecx[0] + key[7 + keyo];
            m = (fq & 255); n = ((fq >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((fq >> 16) & 255); m2 = ((fq >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
            // Round 9 starts the second pass over key words 0..7.
            int fv = edx[0] + key[0 + keyo];
            n = (fv & 255); k = ((fv >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, n];
            ecx[0] = ecx[0] ^ uzhe[1, k];
            m = ((fv >> 16) & 255); n2 = ((fv >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, m];
            ecx[0] = ecx[0] ^ uzhe[3, n2];
            int ga = ecx[0] + key[1 + keyo];
            k = (ga & 255); m = ((ga >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, k];
            edx[0] = edx[0] ^ uzhe[1, m];
            n = ((ga >> 16) & 255); k3 = ((ga >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, n];
            edx[0] = edx[0] ^ uzhe[3, k3];
            int gf = edx[0] + key[2 + keyo];
            m = (gf & 255); n = ((gf >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, m];
            ecx[0] = ecx[0] ^ uzhe[1, n];
            k = ((gf >> 16) & 255); m3 = ((gf >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, k];
            ecx[0] = ecx[0] ^ uzhe[3, m3];
            int gk = ecx[0] + key[3 + keyo];
            n = (gk & 255); k = ((gk >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, n];
            edx[0] = edx[0] ^ uzhe[1, k];
            m = ((gk >> 16) & 255); n3 = ((gk >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, m];
            edx[0] = edx[0] ^ uzhe[3, n3];
            int gp = edx[0] + key[4 + keyo];
            k = (gp & 255); m = ((gp >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((gp >> 16) & 255); k2 = ((gp >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            int gu = ecx[0] + key[5 + keyo];
            m = (gu & 255); n = ((gu >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((gu >> 16) & 255); m2 = ((gu >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
            int gz = edx[0] + key[6 + keyo];
            n = (gz & 255); k = ((gz >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, n];
            ecx[0] = ecx[0] ^ uzhe[1, k];
            m = ((gz >> 16) & 255); n2 = ((gz >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, m];
            ecx[0] = ecx[0] ^ uzhe[3, n2];
            int he = ecx[0] + key[7 + keyo];
            k = (he & 255); m = ((he >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, k];
            edx[0] = edx[0] ^ uzhe[1, m];
            n = ((he >> 16) & 255); k3 = ((he >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, n];
            edx[0] = edx[0] ^ uzhe[3, k3];
            // Round 17 starts the third and last ascending pass over key words 0..7.
            int hj = edx[0] + key[0 + keyo];
            m = (hj & 255); n = ((hj >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, m];
            ecx[0] = ecx[0] ^ uzhe[1, n];
            k = ((hj >> 16) & 255); m3 = ((hj >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, k];
            ecx[0] = ecx[0] ^ uzhe[3, m3];
            int ho = ecx[0] + key[1 + keyo];
            n = (ho & 255); k = ((ho >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, n];
            edx[0] = edx[0] ^ uzhe[1, k];
            m = ((ho >> 16) & 255); n3 = ((ho >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, m];
            edx[0] = edx[0] ^ uzhe[3, n3];
            int ht = edx[0] + key[2 + keyo];
            k = (ht & 255); m = ((ht >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((ht >> 16) & 255); k2 = ((ht >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            int hy = ecx[0] + key[3 + keyo];
            m = (hy & 255); n = ((hy >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((hy >> 16) & 255); m2 = ((hy >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
            int id = edx[0] + key[4 + keyo];
            n = (id & 255); k = ((id >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, n];
            ecx[0] = ecx[0] ^ uzhe[1, k];
            m = ((id >> 16) & 255); n2 = ((id >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, m];
            ecx[0] = ecx[0] ^ uzhe[3, n2];
            int ii = ecx[0] + key[5 + keyo];
            k = (ii & 255); m = ((ii >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, k];
            edx[0] = edx[0] ^ uzhe[1, m];
            n = ((ii >> 16) & 255); k3 = ((ii >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, n];
            edx[0] = edx[0] ^ uzhe[3, k3];
            int ins = edx[0] + key[6 + keyo];
            m = (ins & 255); n = ((ins >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, m];
            ecx[0] = ecx[0] ^ uzhe[1, n];
            k = ((ins >> 16) & 255); m3 = ((ins >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, k];
            ecx[0] = ecx[0] ^ uzhe[3, m3];
            int iss = ecx[0] + key[7 + keyo];
            n = (iss & 255); k = ((iss >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, n];
            edx[0] = edx[0] ^ uzhe[1, k];
            m = ((iss >> 16) & 255); n3 = ((iss >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, m];
            edx[0] = edx[0] ^ uzhe[3, n3];
            // Round 25 reverses the key order, so word 7 is used twice in a row (rounds 24 and
            // 25), and it counts down to word 0 in round 32.
            int ix = edx[0] + key[7 + keyo];
            k = (ix & 255); m = ((ix >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((ix >> 16) & 255); k2 = ((ix >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            int jc = ecx[0] + key[6 + keyo];
            m = (jc & 255); n = ((jc >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((jc >> 16) & 255); m2 = ((jc >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
            int jh = edx[0] + key[5 + keyo];
            n = (jh & 255); k = ((jh >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, n];
            ecx[0] = ecx[0] ^ uzhe[1, k];
            m = ((jh >> 16) & 255); n2 = ((jh >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, m];
            ecx[0] = ecx[0] ^ uzhe[3, n2];
            int jm = ecx[0] + key[4 + keyo];
            k = (jm & 255); m = ((jm >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, k];
            edx[0] = edx[0] ^ uzhe[1, m];
            n = ((jm >> 16) & 255); k3 = ((jm >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, n];
            edx[0] = edx[0] ^ uzhe[3, k3];
            int jr = edx[0] + key[3 + keyo];
            m = (jr & 255); n = ((jr >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, m];
            ecx[0] = ecx[0] ^ uzhe[1, n];
            k = ((jr >> 16) & 255); m3 = ((jr >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, k];
            ecx[0] = ecx[0] ^ uzhe[3, m3];
            int jw = ecx[0] + key[2 + keyo];
            n = (jw & 255); k = ((jw >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, n];
            edx[0] = edx[0] ^ uzhe[1, k];
            m = ((jw >> 16) & 255); n3 = ((jw >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, m];
            edx[0] = edx[0] ^ uzhe[3, n3];
            int kb = edx[0] + key[1 + keyo];
            k = (kb & 255); m = ((kb >> 8) & 255);
            ecx[0] = ecx[0] ^ uzhe[0, k];
            ecx[0] = ecx[0] ^ uzhe[1, m];
            n = ((kb >> 16) & 255); k2 = ((kb >> 24) & 255);
            ecx[0] = ecx[0] ^ uzhe[2, n];
            ecx[0] = ecx[0] ^ uzhe[3, k2];
            // Round 32 updates edx last, and no swap of the halves follows; cry_pz takes ecx as
            // the first half of the result.
            int kg = ecx[0] + key[0 + keyo];
            m = (kg & 255); n = ((kg >> 8) & 255);
            edx[0] = edx[0] ^ uzhe[0, m];
            edx[0] = edx[0] ^ uzhe[1, n];
            k = ((kg >> 16) & 255); m2 = ((kg >> 24) & 255);
            edx[0] = edx[0] ^ uzhe[2, k];
            edx[0] = edx[0] ^ uzhe[3, m2];
        }

        /// <summary>
        /// Splits the chaining value h into four word pairs, (h[0],h[1]) through (h[6],h[7]), and
        /// encrypts pair i with the key at offset 8*i. Each result is stored as four 16-bit words
        /// in s, ecx's low and high halves before edx's. This gives s[0..15] the 256-bit output in
        /// the unit reg_zdw shifts by. h is only read here.
        /// </summary>
        private void cry_pz(int[] key, int[] s, int[] h)
        {
            // The even word of each pair goes into __edx, which is the half pzh adds its first key
            // word to.
            __edx[0] = h[0];
            __ecx[0] = h[1];
            pzh(key, 0, __edx, __ecx);
            // The high half is masked with 65535 to drop the sign bits that >> 16 copies in for
            // negative words. This keeps every s entry in 0..65535, as the OR repacking in reg_zdw
            // requires.
            s[0] = __ecx[0] & 65535; s[1] = ((__ecx[0] >> 16) & 65535);
            s[2] = __edx[0] & 65535; s[3] = ((__edx[0] >> 16) & 65535);
            __edx[0] = h[2];
            __ecx[0] = h[3];
            pzh(key, 8, __edx, __ecx);
            s[4] = __ecx[0] & 65535; s[5] = ((__ecx[0] >> 16) & 65535);
            s[6] = __edx[0] & 65535; s[7] = ((__edx[0] >> 16) & 65535);
            __edx[0] = h[4];
            __ecx[0] = h[5];
            pzh(key, 16, __edx, __ecx);
            s[8] = __ecx[0] & 65535; s[9] = ((__ecx[0] >> 16) & 65535);
            s[10] = __edx[0] & 65535; s[11] = ((__edx[0] >> 16) & 65535);
            __edx[0] = h[6];
            __ecx[0] = h[7];
            pzh(key, 24, __edx, __ecx);
            s[12] = __ecx[0] & 65535; s[13] = ((__ecx[0] >> 16) & 65535);
            s[14] = __edx[0] & 65535; s[15] = ((__edx[0] >> 16) & 65535);
        }

        /// <summary>
        /// Adds right into left as 256-bit numbers with word 0 least significant; the upper bits of
        /// each partial sum carry into the next word. The carry out of word 7 is dropped, so the
        /// sum wraps modulo 2^256. Example: left[0] = -1 (0xFFFFFFFF) and right[0] = 1 give a =
        /// 0x100000000, so left[0] becomes 0 and a carry of 1 goes into left[1].
        /// </summary>
        private void add_l(int[] left, int[] right)
        {
            long a, b, c, d, e, f, g, h;
            // Masking with 0xffffffffL undoes the sign extension of the int-to-long cast, so a
            // word of -1 counts as 4294967295.
            a = ((long)left[0] & 0xffffffffL) + ((long)right[0] & 0xffffffffL);
            left[0] = (int)a;
            // a >> 32 is the carry, only 0 or 1, because two unsigned 32-bit values plus a carry
            // stay below 2^33.
            b = (a >> 32) + ((long)left[1] & 0xffffffffL) + ((long)right[1] & 0xffffffffL);
            left[1] = (int)b;
            c = (b >> 32) + ((long)left[2] & 0xffffffffL) + ((long)right[2] & 0xffffffffL);
            left[2] = (int)c;
            d = (c >> 32) + ((long)left[3] & 0xffffffffL) + ((long)right[3] & 0xffffffffL);
            left[3] = (int)d;
            e = (d >> 32) + ((long)left[4] & 0xffffffffL) + ((long)right[4] & 0xffffffffL);
            left[4] = (int)e;
            f = (e >> 32) + ((long)left[5] & 0xffffffffL) + ((long)right[5] & 0xffffffffL);
            left[5] = (int)f;
            g = (f >> 32) + ((long)left[6] & 0xffffffffL) + ((long)right[6] & 0xffffffffL);
            left[6] = (int)g;
            h = (g >> 32) + ((long)left[7] & 0xffffffffL) + ((long)right[7] & 0xffffffffL);
            left[7] = (int)h;
        }

        /// <summary>
        /// One shift-register step over sixteen 16-bit words r[ro..ro+15]: it appends at r[ro+16]
        /// the XOR of window words 0, 1, 2, 3, 12 and 15, after which the window is read from ro+1.
        /// The array needs room at index ro+16.
        /// </summary>
        private void s_reg_1(int[] r, int ro)
        {
            r[16 + ro] = r[0 + ro] ^ r[1 + ro] ^ r[2 + ro] ^ r[3 + ro] ^ r[12 + ro] ^ r[15 + ro];
        }

        /// <summary>
        /// Twelve such steps written out, filling r[ro+16..ro+27]. Each line reads the word the
        /// line before produced (r[17] uses r[16]), so the order cannot change. Afterwards the
        /// window starts at ro+12.
        /// </summary>
        private void s_reg_12(int[] r, int ro)
        {
            r[16 + ro] = r[0 + ro] ^ r[1 + ro] ^ r[2 + ro] ^ r[3 + ro] ^ r[12 + ro] ^ r[15 + ro];
            r[17 + ro] = r[1 + ro] ^ r[2 + ro] ^ r[3 + ro] ^ r[4 + ro] ^ r[13 + ro] ^ r[16 + ro];
            r[18 + ro] = r[2 + ro] ^ r[3 + ro] ^ r[4 + ro] ^ r[5 + ro] ^ r[14 + ro] ^ r[17 + ro];
            r[19 + ro] = r[3 + ro] ^ r[4 + ro] ^ r[5 + ro] ^ r[6 + ro] ^ r[15 + ro] ^ r[18 + ro];
            r[20 + ro] = r[4 + ro] ^ r[5 + ro] ^ r[6 + ro] ^ r[7 + ro] ^ r[16 + ro] ^ r[19 + ro];
            r[21 + ro] = r[5 + ro] ^ r[6 + ro] ^ r[7 + ro] ^ r[8 + ro] ^ r[17 + ro] ^ r[20 + ro];
            r[22 + ro] = r[6 + ro] ^ r[7 + ro] ^ r[8 + ro] ^ r[9 + ro] ^ r[18 + ro] ^ r[21 + ro];
            r[23 + ro] = r[7 + ro] ^ r[8 + ro] ^ r[9 + ro] ^ r[10 + ro] ^ r[19 + ro] ^ r[22 + ro];
            r[24 + ro] = r[8 + ro] ^ r[9 + ro] ^ r[10 + ro] ^ r[11 + ro] ^ r[20 + ro] ^ r[23 + ro];
            r[25 + ro] = r[9 + ro] ^ r[10 + ro] ^ r[11 + ro] ^ r[12 + ro] ^ r[21 + ro] ^ r[24 + ro];
            r[26 + ro] = r[10 + ro] ^ r[11 + ro] ^ r[12 + ro] ^ r[13 + ro] ^ r[22 + ro] ^ r[25 + ro];
            r[27 + ro] = r[11 + ro] ^ r[12 + ro] ^ r[13 + ro] ^ r[14 + ro] ^ r[23 + ro] ^ r[26 + ro];
        }

        /// <summary>
        /// XORs the 256-bit value y, given as eight 32-bit words, into sixteen 16-bit words of x
        /// and writes the result to z, taking the low half of each y word before its high half.
        /// Each index is read before it is written at the same position, so z may be x itself, as
        /// reg_zdw uses it.
        /// </summary>
        private void plusrz(int[] x, int xo, int[] y, int yo, int[] z, int zo)
        {
            z[0 + zo] = x[0 + xo] ^ (y[0 + yo] & 65535);
            // The mask strips the sign extension of >> 16 so the result stays within 16 bits.
            z[1 + zo] = x[1 + xo] ^ ((y[0 + yo] >> 16) & 65535);
            z[2 + zo] = x[2 + xo] ^ (y[1 + yo] & 65535);
            z[3 + zo] = x[3 + xo] ^ ((y[1 + yo] >> 16) & 65535);
            z[4 + zo] = x[4 + xo] ^ (y[2 + yo] & 65535);
            z[5 + zo] = x[5 + xo] ^ ((y[2 + yo] >> 16) & 65535);
            z[6 + zo] = x[6 + xo] ^ (y[3 + yo] & 65535);
            z[7 + zo] = x[7 + xo] ^ ((y[3 + yo] >> 16) & 65535);
            z[8 + zo] = x[8 + xo] ^ (y[4 + yo] & 65535);
            z[9 + zo] = x[9 + xo] ^ ((y[4 + yo] >> 16) & 65535);
            z[10 + zo] = x[10 + xo] ^ (y[5 + yo] & 65535);
            z[11 + zo] = x[11 + xo] ^ ((y[5 + yo] >> 16) & 65535);
            z[12 + zo] = x[12 + xo] ^ (y[6 + yo] & 65535);
            z[13 + zo] = x[13 + xo] ^ ((y[6 + yo] >> 16) & 65535);
            z[14 + zo] = x[14 + xo] ^ (y[7 + yo] & 65535);
            z[15 + zo] = x[15 + xo] ^ ((y[7 + yo] >> 16) & 65535);
        }

        /// <summary>
        /// Finishes a compression step from the encrypted words in S[0..15]: 12 shift steps, XOR of
        /// the block M into the window at S[12], one step, XOR of the old chaining value h into the
        /// window at S[13], then 61 steps. The final window S[74..89] is packed back into h, two
        /// 16-bit words per 32-bit word, overwriting it; 13 plus 61 gives the start offset 74.
        /// </summary>
        private void reg_zdw(int[] M, int[] S, int[] h)
        {
            s_reg_12(S, 0);
            plusrz(S, 12, M, 0, S, 12);
            s_reg_1(S, 12);
            // h still holds the value from before this step here; it is overwritten only in the
            // final loop.
            plusrz(S, 13, h, 0, S, 13);

            // Five twelve-step blocks plus the single step at 73 make the 61 steps; each call
            // starts where the previous window began: 13, 25, 37, 49, 61, 73.
            s_reg_12(S, 13);
            s_reg_12(S, 25);
            s_reg_12(S, 37);
            s_reg_12(S, 49);
            s_reg_12(S, 61);
            s_reg_1(S, 73);
            for (int i = 0; i < 8; i++)
            {
                // OR is enough to rejoin the halves because every S word lies in 0..65535; for
                // example S[74] = 0x1234 and S[75] = 0xABCD give h[0] = 0xABCD1234, which is
                // negative as an int.
                h[i] = (S[74 + 2 * i] | (S[74 + 2 * i + 1] << 16));
            }
        }

        /// <summary>
        /// XORs eight words, z = x ^ y, index by index; z may be x, since each word is read before
        /// it is written at the same index.
        /// </summary>
        private void plusgk(int[] x, int xo, int[] y, int yo, int[] z, int zo)
        {
            z[0 + zo] = x[0 + xo] ^ y[0 + yo];
            z[1 + zo] = x[1 + xo] ^ y[1 + yo];
            z[2 + zo] = x[2 + xo] ^ y[2 + yo];
            z[3 + zo] = x[3 + xo] ^ y[3 + yo];
            z[4 + zo] = x[4 + xo] ^ y[4 + yo];
            z[5 + zo] = x[5 + xo] ^ y[5 + yo];
            z[6 + zo] = x[6 + xo] ^ y[6 + yo];
            z[7 + zo] = x[7 + xo] ^ y[7 + yo];
        }

        /// <summary>
        /// XORs eight words of x and y, then regroups bytes into z. Output word j (0..3) takes byte
        /// j of the even words d0, d2, d4, d6, placed from the low byte up, and word 4+j takes byte
        /// j of the odd words d1, d3, d5, d7. Example: d0 = 0x44332211, d2 = 0x88776655 and d4 = d6
        /// = 0 give z[0] = 0x00005511 and z[1] = 0x00006622.
        /// </summary>
        private void pluspn(int[] x, int xo, int[] y, int yo, int[] z, int zo)
        {

            int d0 = x[0 + xo] ^ y[0 + yo];  //  24-31 16-23 08-15 00-07
            int d1 = x[1 + xo] ^ y[1 + yo];
            int d2 = x[2 + xo] ^ y[2 + yo];  //  56-63 48-55 40-47 32-39
            int d3 = x[3 + xo] ^ y[3 + yo];
            int d4 = x[4 + xo] ^ y[4 + yo];  //  88-95 80-87 72-79 64-71
            int d5 = x[5 + xo] ^ y[5 + yo];
            int d6 = x[6 + xo] ^ y[6 + yo];  // 120-127 112-119 104-111 96-103
            int d7 = x[7 + xo] ^ y[7 + yo];
            // All XORs are taken into locals first, so z could overlap x or y. Each mask keeps one
            // byte lane, and 0xFF000000 is written unchecked because it does not fit a positive
            // int literal.
            z[0 + zo] = ((d0 & 0xFF) | ((d2 << 8) & 0x0000FF00) | ((d4 << 16) & 0x00FF0000) | ((d6 << 24) & unchecked((int)0xFF000000)));
            z[1 + zo] = (((d0 >> 8) & 0x000000FF) | (d2 & 0x0000FF00) | ((d4 << 8) & 0x00FF0000) | ((d6 << 16) & unchecked((int)0xFF000000)));
            z[2 + zo] = (((d0 >> 16) & 0x000000FF) | ((d2 >> 8) & 0x0000FF00) | (d4 & 0x00FF0000) | ((d6 << 8) & unchecked((int)0xFF000000)));
            z[3 + zo] = (((d0 >> 24) & 0x000000FF) | ((d2 >> 16) & 0x0000FF00) | ((d4 >> 8) & 0x00FF0000) | (d6 & unchecked((int)0xFF000000)));
            z[4 + zo] = ((d1 & 0xFF) | ((d3 << 8) & 0x0000FF00) | ((d5 << 16) & 0x00FF0000) | ((d7 << 24) & unchecked((int)0xFF000000)));
            z[5 + zo] = (((d1 >> 8) & 0x000000FF) | (d3 & 0x0000FF00) | ((d5 << 8) & 0x00FF0000) | ((d7 << 16) & unchecked((int)0xFF000000)));
            z[6 + zo] = (((d1 >> 16) & 0x000000FF) | ((d3 >> 8) & 0x0000FF00) | (d5 & 0x00FF0000) | ((d7 << 8) & unchecked((int)0xFF000000)));
            z[7 + zo] = (((d1 >> 24) & 0x000000FF) | ((d3 >> 16) & 0x0000FF00) | ((d5 >> 8) & 0x00FF0000) | (d7 & unchecked((int)0xFF000000)));

        }

        /// <summary>
        /// One step on the eight words x[xo..xo+7], seen as four 64-bit pieces lowest first. It
        /// appends the XOR of the two lowest pieces at x[xo+8..xo+9], so the window read from xo+2
        /// drops the lowest piece and gains that XOR on top. Two spare words must follow the
        /// window.
        /// </summary>
        private void aU(int[] x, int xo)
        {
            x[8 + xo] = x[0 + xo] ^ x[2 + xo];
            x[9 + xo] = x[1 + xo] ^ x[3 + xo];
        }

        /// <summary>
        /// Six aU steps in a row, appending twelve words at x[xo+8..xo+19]. Later lines read words
        /// written by earlier ones (x[14] uses x[8]), so the order matters. Afterwards the window
        /// at xo+2*s is the input after s steps.
        /// </summary>
        private void aV(int[] x, int xo)
        {
            x[8 + xo] = x[0 + xo] ^ x[2 + xo];
            x[9 + xo] = x[1 + xo] ^ x[3 + xo];
            x[10 + xo] = x[2 + xo] ^ x[4 + xo];
            x[11 + xo] = x[3 + xo] ^ x[5 + xo];
            x[12 + xo] = x[4 + xo] ^ x[6 + xo];
            x[13 + xo] = x[5 + xo] ^ x[7 + xo];
            x[14 + xo] = x[6 + xo] ^ x[8 + xo];
            x[15 + xo] = x[7 + xo] ^ x[9 + xo];
            x[16 + xo] = x[8 + xo] ^ x[10 + xo];
            x[17 + xo] = x[9 + xo] ^ x[11 + xo];
            x[18 + xo] = x[10 + xo] ^ x[12 + xo];
            x[19 + xo] = x[11 + xo] ^ x[13 + xo];
        }

        /// <summary>
        /// Builds the four keys of one compression step into K from chaining value h and block M,
        /// each key being pluspn of the two current windows. The block window advances two steps
        /// per key (offsets 0, 4, 8, 12 of __v), and the h window advances one step per key
        /// (offsets 0, 2, 4, 6 of __u). h and M are copied first and are not modified.
        /// </summary>
        private void gen_key(int[] M, int[] K, int[] h)
        {
            for (int i = 0; i < 8; i++)
            {
                __u[i] = h[i];
            }
            for (int i = 0; i < 8; i++)
            {
                __v[i] = M[i];
            }
            aV(__v, 0);
            pluspn(__u, 0, __v, 0, K, 0);
            aU(__u, 0);
            pluspn(__u, 2, __v, 4, K, 8);
            aU(__u, 2);
            // The constant c is XORed in place into the window at offset 4. This must come after
            // aU(__u, 2) builds that window and before aU(__u, 4), which reads the changed words
            // to build the fourth key's window.
            plusgk(__u, 4, c, 0, __u, 4);
            pluspn(__u, 4, __v, 8, K, 16);
            aU(__u, 4);
            pluspn(__u, 6, __v, 12, K, 24);
        }


        /// <summary>
        /// Eight words that gen_key XORs into the chaining-value window before the third key;
        /// inside chash, the parameter of the same name hides this field.
        /// </summary>
        static private int[] c = new int[] {
                                    -0x00FF0100, -0x00FF0100, 0x00FF00FF, 0x00FF00FF,
                                    0x00FFFF00, -0x00FFFF01, 0x000000FF, -0x00FF0001
                                };

        /// <summary>
        /// One compression step: keys from m and h, encryption of h into __s, then mixing that
        /// overwrites h. The order is fixed because gen_key and cry_pz both need the old h before
        /// reg_zdw replaces it. m is only read, so sig_hash can be passed as m.
        /// </summary>
        private void ss_hash(int[] m, int[] h)
        {
            gen_key(m, __k, h);
            cry_pz(__k, __s, h);
            reg_zdw(m, __s, h);
        }

        // hash

        public void ohash()
        {
            // Resets to a fresh digest: counts are zeroed and every array is newly allocated, so
            // the chaining value and the sum start at all zeros. Running it after chash starts a
            // new digest; without it, the next whash would continue from the finished state.
            i_hash = 0;
            n_hash = 0;
            hh_hash = new int[8];
            mm_hash = new int[32];
            sig_hash = new int[8];
            __mm_hash = new int[8];
            __edx = new int[1];
            __ecx = new int[1];
            __u = new int[14];
            __v = new int[20];
            __s = new int[90];
            __k = new int[32];
        }

        /// <summary>
        /// Makes this instance an independent copy of that: ohash allocates fresh arrays, then the
        /// counts, the buffer, the chaining value and the sum are copied element by element.
        /// Scratch arrays are not copied, since each step rewrites every part of them before
        /// reading it. that must already have been set up with ohash.
        /// </summary>
        public void ohash(CryptoServerGostHash that)
        {
            ohash();
            i_hash = that.i_hash;
            n_hash = that.n_hash;
            for (int i = 0; i < 8; i++)
            {
                hh_hash[i] = that.hh_hash[i];
            }
            for (int i = 0; i < 32; i++)
            {
                mm_hash[i] = that.mm_hash[i];
            }
            for (int i = 0; i < 8; i++)
            {
                sig_hash[i] = that.sig_hash[i];
            }
        }

        /// <summary>
        /// Appends n bytes of b starting at bo. While buffered bytes plus remaining input reach 32,
        /// it tops up the buffer, packs it, adds it to sig_hash and compresses it; fewer than 32
        /// bytes stay buffered. Example: i_hash = 20 and n = 50 use 12 bytes to finish a block,
        /// then 32 bytes for a second block, and leave 6 bytes with i_hash = 6. n = 0 changes
        /// nothing.
        /// </summary>
        public void whash(byte[] b, int bo, int n)
        {
            int i, j;

            // j counts the bytes of b already consumed past bo.
            j = 0;

            // Counted up front, so n_hash also includes bytes that are still only buffered.
            n_hash = n_hash + n;
            while (n + i_hash >= 32)
            {
                // i is the number of bytes that complete the block; on the first pass it is below
                // 32 if an earlier call left bytes buffered.
                i = 32 - i_hash;
                for (int k = 0; k < i; k++)
                {
                    mm_hash[i_hash + k] = (b[k + j + bo] & 0xff);

                }
                j = j + i;
                n = n - i;
                i_hash = 0;

                for (int k = 0; k < 8; k++)
                {
                    // Little-endian packing: bytes 0x01, 0x02, 0x03, 0x04 become the word
                    // 0x04030201.
                    __mm_hash[k] = (mm_hash[0 + 4 * k] | (mm_hash[1 + 4 * k] << 8) | (mm_hash[2 + 4 * k] << 16) | (mm_hash[3 + 4 * k] << 24));
                }

                add_l(sig_hash, __mm_hash);
                ss_hash(__mm_hash, hh_hash);
            }
            // The loop exit ensures n + i_hash < 32, so these writes stay inside mm_hash.
            for (i = 0; i < n; i++)
            {
                mm_hash[i_hash + i] = (b[i + j + bo] & 0xff);
                
            }
            i_hash = i_hash + n;
        }

        /// <summary>
        /// Finishes the digest into c[co..co+31]; here c is the output buffer. A partial block is
        /// zero-padded, summed and compressed. Next a length block holding the bit count, low word
        /// first, is compressed, and then sig_hash. No padding block is made when i_hash is 0, as
        /// for empty input or a multiple of 32 bytes. Afterwards n_hash holds bits and hh_hash the
        /// digest.
        /// </summary>
        public void chash(byte[] c, int co)
        {

            // Example: 40 bytes hashed leave i_hash = 8 after whash; bytes 8..31 are zeroed and
            // enter sig_hash with this block.
            if (i_hash > 0)
            {
                for (int i = i_hash; i < 32; i++)
                {
                    mm_hash[i] = 0;
                }
                for (int i = 0; i < 8; i++)
                {
                    __mm_hash[i] = (mm_hash[0 + 4 * i] | (mm_hash[1 + 4 * i] << 8) | (mm_hash[2 + 4 * i] << 16) | (mm_hash[3 + 4 * i] << 24));
                }

                add_l(sig_hash, __mm_hash);
                ss_hash(__mm_hash, hh_hash);
            }

            // 40 bytes become 320 bits, so __mm_hash[0] = 320 and __mm_hash[1] = 0; the high word
            // is nonzero only from 2^32 bits, that is 512 MiB, of input.
            n_hash = n_hash * 8;
            __mm_hash[0] = ((int)(n_hash & 0xffffffffL)); __mm_hash[1] = ((int)((n_hash >> 32) & 0xffffffffL));
            for (int i = 2; i < 8; i++)
            {
                __mm_hash[i] = 0x00000000;
            }

            // The length is compressed before the sum, each as a full step on the chaining value.
            ss_hash(__mm_hash, hh_hash);
            ss_hash(sig_hash, hh_hash);
            for (int i = 0; i < 8; i++)
            {
                // Each chaining word is written least significant byte first, the same order whash
                // used to pack input bytes.
                c[0 + 4 * i + co] = ((byte)(hh_hash[i] & 0xff));
                c[1 + 4 * i + co] = ((byte)((hh_hash[i] >> 8) & 0xff));
                c[2 + 4 * i + co] = ((byte)((hh_hash[i] >> 16) & 0xff));
                c[3 + 4 * i + co] = ((byte)((hh_hash[i] >> 24) & 0xff));
            }

        }
    }
}
