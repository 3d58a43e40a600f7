/*
 * Stand-in for spki1.dll, the native crypto library that obveza.Vcpia2 (VcertInterop) P/Invokes.
 * Only the entry points that obveza.Sign reaches are here. Built as libspki1.so.
 *
 * Hash: SHA-256 (the algorithm name is ignored). Certificates come from a UTF-8 key=value store
 * file named by the environment variable SPKI_STUB_STORE, read when a context is opened: each
 * certificate starts with a "[cert]" line, then private=1|0, subject, serial, keyid, org,
 * eku=OID;OID, policy, notafter, notafterprivate (Unix time, UTC). No certificate is built in.
 * Signature: "SPKISIG1", key id, time, SHA-256(key id, time, data) [, data when not detached].
 * Encrypted: "SPKIENC1", recipient EKU OID, data XOR a SHA-256 keystream of (key id, OID, block);
 * the recipient is the store entry with that EKU.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define E_VERIFY        0xE0700019u
#define E_CMS_TYPE      0xE0700022u
#define E_NO_RECIPIENTS 0xE0700024u
#define E_NOT_RECIPIENT 0xE0700026u
#define E_BAD_SIGNATURE 0xE0700042u
#define E_CERT_NOTFOUND 0xE0700046u
#define E_NOT_ENCRYPTED 0xE0700083u
#define E_OPEN_INFILE   0xE070008Bu
#define E_OPEN_OUTFILE  0xE070008Cu
#define E_PARAM         0xE0700002u

#define FLAG_MY          0x01u
#define FLAG_DETACHED    0x02u
#define FLAG_NOTIMECHECK 0x10u

/* Structures in VcertInterop.cs field order. */
typedef struct { int len; unsigned char *data; } mem_blk_t;
typedef struct { char *s[14]; } altname_t; /* organizationName is s[4] */
typedef struct { char *oid; char *orgName; int not_num; char *text; } policy_t;
typedef struct { char *oid; } extkeyusage_t;
typedef struct {
    uint32_t fields; char *issuer, *serialNumber, *subject, *algorithm;
    uint32_t notBefore, notAfter; char *issuerUID, *subjectUID;
    uint32_t keyUsage, notBeforePrivate, notAfterPrivate;
    altname_t issuerAltName, subjectAltName; char *keyId;
    int policyNum; policy_t *policies; int extkeyusageNum; extkeyusage_t *extKeyUsage;
    int extensionNum; void *extensions; mem_blk_t certEncoded, certHash;
} certificate_t;
typedef struct { uint32_t flag; void *mycert; certificate_t certTemplate; uint32_t info; } find_param_t;
typedef struct { uint32_t num; certificate_t *certs; } find_result_t;
typedef struct { uint32_t flag; void *mycert; } flag_param_t; /* prefix of sign/verify/decrypt params */
typedef struct { uint32_t flag; void *mycert; int receiverNum; certificate_t *receivers; } encrypt_param_t;
typedef struct { uint32_t status; uint32_t time; certificate_t *cert; } sign_status_t;
typedef struct { int signNum; sign_status_t *signs; } verify_result_t;

/* ---- SHA-256 (FIPS 180-4) ---- */
typedef struct { uint32_t h[8]; uint64_t n; unsigned char buf[64]; size_t used; } sha256_t;
static const uint32_t K[64] = {
    0x428a2f98,0x71374491,0xb5c0fbcf,0xe9b5dba5,0x3956c25b,0x59f111f1,0x923f82a4,0xab1c5ed5,
    0xd807aa98,0x12835b01,0x243185be,0x550c7dc3,0x72be5d74,0x80deb1fe,0x9bdc06a7,0xc19bf174,
    0xe49b69c1,0xefbe4786,0x0fc19dc6,0x240ca1cc,0x2de92c6f,0x4a7484aa,0x5cb0a9dc,0x76f988da,
    0x983e5152,0xa831c66d,0xb00327c8,0xbf597fc7,0xc6e00bf3,0xd5a79147,0x06ca6351,0x14292967,
    0x27b70a85,0x2e1b2138,0x4d2c6dfc,0x53380d13,0x650a7354,0x766a0abb,0x81c2c92e,0x92722c85,
    0xa2bfe8a1,0xa81a664b,0xc24b8b70,0xc76c51a3,0xd192e819,0xd6990624,0xf40e3585,0x106aa070,
    0x19a4c116,0x1e376c08,0x2748774c,0x34b0bcb5,0x391c0cb3,0x4ed8aa4a,0x5b9cca4f,0x682e6ff3,
    0x748f82ee,0x78a5636f,0x84c87814,0x8cc70208,0x90befffa,0xa4506ceb,0xbef9a3f7,0xc67178f2};
#define ROR(x, n) (((x) >> (n)) | ((x) << (32 - (n))))

static void sha_block(sha256_t *c, const unsigned char *p)
{
    uint32_t w[64], v[8], t1, t2;
    int i;
    for (i = 0; i < 16; i++)
        w[i] = (uint32_t)p[4*i] << 24 | (uint32_t)p[4*i+1] << 16 | (uint32_t)p[4*i+2] << 8 | p[4*i+3];
    for (; i < 64; i++)
        w[i] = w[i-16] + (ROR(w[i-15], 7) ^ ROR(w[i-15], 18) ^ (w[i-15] >> 3))
             + w[i-7] + (ROR(w[i-2], 17) ^ ROR(w[i-2], 19) ^ (w[i-2] >> 10));
    memcpy(v, c->h, sizeof v);
    for (i = 0; i < 64; i++) {
        t1 = v[7] + (ROR(v[4], 6) ^ ROR(v[4], 11) ^ ROR(v[4], 25)) + ((v[4] & v[5]) ^ (~v[4] & v[6])) + K[i] + w[i];
        t2 = (ROR(v[0], 2) ^ ROR(v[0], 13) ^ ROR(v[0], 22)) + ((v[0] & v[1]) ^ (v[0] & v[2]) ^ (v[1] & v[2]));
        memmove(v + 1, v, 7 * sizeof(uint32_t));
        v[4] += t1;
        v[0] = t1 + t2;
    }
    for (i = 0; i < 8; i++) c->h[i] += v[i];
}

static void sha_init(sha256_t *c)
{
    static const uint32_t h0[8] = {0x6a09e667,0xbb67ae85,0x3c6ef372,0xa54ff53a,0x510e527f,0x9b05688c,0x1f83d9ab,0x5be0cd19};
    memcpy(c->h, h0, sizeof h0);
    c->n = 0;
    c->used = 0;
}

static void sha_update(sha256_t *c, const void *data, size_t len)
{
    const unsigned char *p = data;
    c->n += len;
    while (len > 0) {
        size_t k = 64 - c->used < len ? 64 - c->used : len;
        memcpy(c->buf + c->used, p, k);
        c->used += k; p += k; len -= k;
        if (c->used == 64) { sha_block(c, c->buf); c->used = 0; }
    }
}

static void sha_final(sha256_t *c, unsigned char out[32])
{
    uint64_t bits = c->n * 8;
    unsigned char pad[72] = {0x80};
    size_t padlen = (c->used < 56 ? 56 : 120) - c->used;
    int i;
    for (i = 0; i < 8; i++) pad[padlen + i] = (unsigned char)(bits >> (56 - 8 * i));
    sha_update(c, pad, padlen + 8);
    for (i = 0; i < 32; i++) out[i] = (unsigned char)(c->h[i / 4] >> (24 - 8 * (i % 4)));
}

/* ---- context and certificate store ---- */
typedef struct { certificate_t cert; int priv; } entry_t;
typedef struct { entry_t *e; int n; } context_t;

static char *dup_str(const char *s) { char *d = malloc(strlen(s) + 1); strcpy(d, s); return d; }

static void load_store(context_t *c)
{
    const char *path = getenv("SPKI_STUB_STORE");
    char line[4096];
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *v, *key = line;
        entry_t *e;
        line[strcspn(line, "\r\n")] = 0;
        if (strcmp(line, "[cert]") == 0) {
            c->e = realloc(c->e, (c->n + 1) * sizeof(entry_t));
            memset(&c->e[c->n++], 0, sizeof(entry_t));
            continue;
        }
        if (c->n == 0 || !(v = strchr(line, '='))) continue;
        *v++ = 0;
        e = &c->e[c->n - 1];
        if (!strcmp(key, "private")) e->priv = atoi(v);
        else if (!strcmp(key, "subject")) { e->cert.subject = dup_str(v); e->cert.fields |= 0x4; }
        else if (!strcmp(key, "serial")) { e->cert.serialNumber = dup_str(v); e->cert.fields |= 0x1; }
        else if (!strcmp(key, "keyid")) { e->cert.keyId = dup_str(v); e->cert.fields |= 0x8000; }
        else if (!strcmp(key, "org")) { e->cert.subjectAltName.s[4] = dup_str(v); e->cert.fields |= 0x200; }
        else if (!strcmp(key, "notafter")) { e->cert.notAfter = (uint32_t)strtoul(v, NULL, 10); e->cert.fields |= 0x40; }
        else if (!strcmp(key, "notafterprivate")) { e->cert.notAfterPrivate = (uint32_t)strtoul(v, NULL, 10); e->cert.fields |= 0x4000; }
        else if (!strcmp(key, "policy")) {
            e->cert.policies = calloc(1, sizeof(policy_t));
            e->cert.policies[0].oid = dup_str(v);
            e->cert.policyNum = 1;
            e->cert.fields |= 0x800;
        } else if (!strcmp(key, "eku")) {
            char *oid;
            for (oid = strtok(v, ";"); oid; oid = strtok(NULL, ";")) {
                certificate_t *ct = &e->cert;
                ct->extKeyUsage = realloc(ct->extKeyUsage, (ct->extkeyusageNum + 1) * sizeof(extkeyusage_t));
                ct->extKeyUsage[ct->extkeyusageNum++].oid = dup_str(oid);
            }
            e->cert.fields |= 0x400;
        }
    }
    fclose(f);
}

static int has_eku(const certificate_t *c, const char *oid)
{
    int i;
    for (i = 0; i < c->extkeyusageNum; i++)
        if (oid && !strcmp(c->extKeyUsage[i].oid, oid)) return 1;
    return 0;
}

static entry_t *find_by_eku(context_t *c, const char *oid)
{
    int i;
    for (i = 0; i < c->n; i++)
        if (has_eku(&c->e[i].cert, oid)) return &c->e[i];
    return NULL;
}

static entry_t *find_by_keyid(context_t *c, const char *keyid)
{
    int i;
    for (i = 0; i < c->n; i++)
        if (c->e[i].cert.keyId && !strcmp(c->e[i].cert.keyId, keyid)) return &c->e[i];
    return NULL;
}

static uint32_t open_context(void **ctx)
{
    context_t *c = calloc(1, sizeof(context_t));
    load_store(c);
    *ctx = c;
    return 0;
}

uint32_t VCERT_InitMinimal(void **ctx) { return open_context(ctx); }

uint32_t VCERT_Initialize(const char *profile, uint32_t flag, void **ctx) { return open_context(ctx); }

uint32_t VCERT_Uninitialize(void *ctx)
{
    context_t *c = ctx;
    int i, k;
    if (!c) return 0;
    for (i = 0; i < c->n; i++) {
        certificate_t *ct = &c->e[i].cert;
        free(ct->subject); free(ct->serialNumber); free(ct->keyId); free(ct->subjectAltName.s[4]);
        for (k = 0; k < ct->policyNum; k++) free(ct->policies[k].oid);
        for (k = 0; k < ct->extkeyusageNum; k++) free(ct->extKeyUsage[k].oid);
        free(ct->policies); free(ct->extKeyUsage);
    }
    free(c->e);
    free(c);
    return 0;
}

char *VCERT_GetErrorText(uint32_t err, char *buf, size_t len)
{
    const char *t;
    switch (err) {
    case 0: t = "OK"; break;
    case E_VERIFY: t = "Signature verification failed"; break;
    case E_CMS_TYPE: t = "Not a signature"; break;
    case E_NO_RECIPIENTS: t = "No recipients"; break;
    case E_NOT_RECIPIENT: t = "No recipient certificate in the store"; break;
    case E_BAD_SIGNATURE: t = "Invalid signature"; break;
    case E_CERT_NOTFOUND: t = "Certificate not found"; break;
    case E_NOT_ENCRYPTED: t = "Data is not encrypted"; break;
    case E_OPEN_INFILE: t = "Cannot open input file"; break;
    case E_OPEN_OUTFILE: t = "Cannot open output file"; break;
    default: t = "Crypto library error"; break;
    }
    if (buf && len > 0) snprintf(buf, len, "%s", t);
    return buf;
}

void VCERT_FreeMem(void *ctx, void *p) { free(p); }

uint32_t VCERT_FindCert(void *ctx, find_param_t *p, find_result_t *r)
{
    context_t *c = ctx;
    uint32_t now = (uint32_t)time(NULL);
    int i, k;
    r->num = 0;
    r->certs = NULL;
    for (i = 0; i < c->n; i++) {
        entry_t *e = &c->e[i];
        int ok = !(p->flag & FLAG_MY) || e->priv;
        if (!(p->flag & FLAG_NOTIMECHECK))
            ok = ok && now <= e->cert.notAfter && (!e->cert.notAfterPrivate || now <= e->cert.notAfterPrivate);
        for (k = 0; ok && k < p->certTemplate.extkeyusageNum; k++)
            ok = has_eku(&e->cert, p->certTemplate.extKeyUsage[k].oid);
        if (!ok) continue;
        r->certs = realloc(r->certs, (r->num + 1) * sizeof(certificate_t));
        r->certs[r->num++] = e->cert; /* shallow: the strings stay the store's */
    }
    return r->num ? 0 : E_CERT_NOTFOUND;
}

void VCERT_FreeFindResult(void *ctx, find_result_t *r) { free(r->certs); r->certs = NULL; r->num = 0; }

/* ---- files ---- */
static int read_file(const char *path, mem_blk_t *m)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    long n;
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    fseek(f, 0, SEEK_SET);
    m->len = (int)n;
    m->data = malloc(n > 0 ? n : 1);
    m->len = (int)fread(m->data, 1, n, f);
    fclose(f);
    return 1;
}

static uint32_t write_file(const char *path, const mem_blk_t *m)
{
    FILE *f = path ? fopen(path, "wb") : NULL;
    if (!f) return E_OPEN_OUTFILE;
    fwrite(m->data, 1, m->len, f);
    fclose(f);
    return 0;
}

/* ---- sign and verify ---- */
static const char SIG_MAGIC[8] = {'S','P','K','I','S','I','G','1'};

static void sign_tag(const char *keyid, uint32_t t, const mem_blk_t *data, unsigned char tag[32])
{
    sha256_t c;
    unsigned char tb[4] = {(unsigned char)t, (unsigned char)(t >> 8), (unsigned char)(t >> 16), (unsigned char)(t >> 24)};
    sha_init(&c);
    sha_update(&c, keyid, strlen(keyid) + 1);
    sha_update(&c, tb, 4);
    if (data->len > 0) sha_update(&c, data->data, data->len);
    sha_final(&c, tag);
}

uint32_t VCERT_SignMem(void *ctx, flag_param_t *p, mem_blk_t *data, mem_blk_t *signIn, mem_blk_t *signOut)
{
    context_t *c = ctx;
    entry_t *me = NULL;
    uint32_t t = (uint32_t)time(NULL);
    size_t kl, n;
    int i;
    unsigned char *o;
    for (i = 0; i < c->n && !me; i++)
        if (c->e[i].priv && c->e[i].cert.keyId) me = &c->e[i];
    if (!me) return E_CERT_NOTFOUND;
    kl = strlen(me->cert.keyId) + 1;
    n = 8 + kl + 4 + 32 + ((p->flag & FLAG_DETACHED) ? 0 : (size_t)data->len);
    o = malloc(n);
    memcpy(o, SIG_MAGIC, 8);
    memcpy(o + 8, me->cert.keyId, kl);
    for (i = 0; i < 4; i++) o[8 + kl + i] = (unsigned char)(t >> (8 * i));
    sign_tag(me->cert.keyId, t, data, o + 8 + kl + 4);
    if (!(p->flag & FLAG_DETACHED) && data->len > 0) memcpy(o + 8 + kl + 36, data->data, data->len);
    signOut->data = o;
    signOut->len = (int)n;
    return 0;
}

uint32_t VCERT_SignFile(void *ctx, flag_param_t *p, const char *data, const char *signIn, const char *signOut)
{
    mem_blk_t d = {0, NULL}, s = {0, NULL};
    uint32_t rc;
    if (!read_file(data, &d)) return E_OPEN_INFILE;
    rc = VCERT_SignMem(ctx, p, &d, NULL, &s);
    if (rc == 0) rc = write_file(signOut, &s);
    free(d.data);
    free(s.data);
    return rc;
}

/* One status and, for an unknown signer, a certificate carrying only the key id, in one block. */
typedef struct { sign_status_t st; certificate_t unknown; char keyid[256]; } verify_block_t;

uint32_t VCERT_VerifyMem(void *ctx, flag_param_t *p, mem_blk_t *data, mem_blk_t *inSign, mem_blk_t *out, void *vr)
{
    context_t *c = ctx;
    verify_result_t *r = vr;
    verify_block_t *b;
    mem_blk_t body;
    unsigned char tag[32];
    const unsigned char *s = inSign->data;
    const char *keyid;
    size_t kl;
    entry_t *signer;
    r->signNum = 0;
    r->signs = NULL;
    if (inSign->len < 8 + 1 + 36 || memcmp(s, SIG_MAGIC, 8) || !memchr(s + 8, 0, inSign->len - 44))
        return E_CMS_TYPE;
    keyid = (const char *)s + 8;
    kl = strlen(keyid) + 1;
    if (p->flag & FLAG_DETACHED) body = *data;
    else { body.data = (unsigned char *)s + 8 + kl + 36; body.len = inSign->len - (int)(8 + kl + 36); }
    b = calloc(1, sizeof *b);
    b->st.time = s[8 + kl] | s[9 + kl] << 8 | s[10 + kl] << 16 | (uint32_t)s[11 + kl] << 24;
    signer = find_by_keyid(c, keyid);
    if (signer) b->st.cert = &signer->cert;
    else {
        snprintf(b->keyid, sizeof b->keyid, "%s", keyid);
        b->unknown.keyId = b->keyid;
        b->unknown.fields = 0x8000;
        b->st.cert = &b->unknown;
    }
    sign_tag(keyid, b->st.time, &body, tag);
    b->st.status = !signer ? E_CERT_NOTFOUND : memcmp(tag, s + 8 + kl + 4, 32) ? E_BAD_SIGNATURE : 0;
    if (signer && !(p->flag & FLAG_DETACHED) && out) {
        out->data = malloc(body.len > 0 ? body.len : 1);
        memcpy(out->data, body.data, body.len);
        out->len = body.len;
    }
    r->signNum = 1;
    r->signs = &b->st;
    return b->st.status ? E_VERIFY : 0;
}

uint32_t VCERT_VerifyFile(void *ctx, flag_param_t *p, const char *data, const char *signIn, const char *signOut, void *vr)
{
    mem_blk_t d = {0, NULL}, s = {0, NULL}, o = {0, NULL};
    uint32_t rc;
    ((verify_result_t *)vr)->signNum = 0;
    if ((p->flag & FLAG_DETACHED) && !read_file(data, &d)) return E_OPEN_INFILE;
    if (!read_file(signIn, &s)) { free(d.data); return E_OPEN_INFILE; }
    rc = VCERT_VerifyMem(ctx, p, &d, &s, &o, vr);
    if (o.data && signOut && *signOut && write_file(signOut, &o)) rc = E_OPEN_OUTFILE;
    free(d.data); free(s.data); free(o.data);
    return rc;
}

void VCERT_FreeVerifyResult(void *ctx, verify_result_t *r) { free(r->signs); r->signs = NULL; r->signNum = 0; }

/* ---- encrypt and decrypt ---- */
static const char ENC_MAGIC[8] = {'S','P','K','I','E','N','C','1'};

static void keystream_xor(const entry_t *rcp, const char *oid, unsigned char *p, int len)
{
    unsigned char ks[32];
    uint32_t block;
    int i;
    for (block = 0; len > 0; block++) {
        sha256_t c;
        sha_init(&c);
        sha_update(&c, rcp->cert.keyId ? rcp->cert.keyId : "", rcp->cert.keyId ? strlen(rcp->cert.keyId) + 1 : 1);
        sha_update(&c, oid, strlen(oid) + 1);
        sha_update(&c, &block, sizeof block);
        sha_final(&c, ks);
        for (i = 0; i < 32 && len > 0; i++, len--) *p++ ^= ks[i];
    }
}

uint32_t VCERT_CmsBlkEncryptMem(void *ctx, encrypt_param_t *p, mem_blk_t *data, mem_blk_t *ocms)
{
    const char *oid;
    entry_t *rcp;
    size_t ol;
    if (p->receiverNum < 1 || !p->receivers) return E_NO_RECIPIENTS;
    if (p->receivers[0].extkeyusageNum < 1) return E_PARAM;
    oid = p->receivers[0].extKeyUsage[0].oid;
    if (!(rcp = find_by_eku(ctx, oid))) return E_CERT_NOTFOUND;
    ol = strlen(oid) + 1;
    ocms->len = (int)(8 + ol) + data->len;
    ocms->data = malloc(ocms->len);
    memcpy(ocms->data, ENC_MAGIC, 8);
    memcpy(ocms->data + 8, oid, ol);
    memcpy(ocms->data + 8 + ol, data->data, data->len);
    keystream_xor(rcp, oid, ocms->data + 8 + ol, data->len);
    return 0;
}

uint32_t VCERT_CmsBlkEncryptFile(void *ctx, encrypt_param_t *p, const char *data, const char *ocms)
{
    mem_blk_t d = {0, NULL}, o = {0, NULL};
    uint32_t rc;
    if (!read_file(data, &d)) return E_OPEN_INFILE;
    rc = VCERT_CmsBlkEncryptMem(ctx, p, &d, &o);
    if (rc == 0) rc = write_file(ocms, &o);
    free(d.data); free(o.data);
    return rc;
}

uint32_t VCERT_CmsBlkDecryptMem(void *ctx, flag_param_t *p, mem_blk_t *icms, mem_blk_t *data, void *res)
{
    const char *oid;
    entry_t *rcp;
    size_t ol;
    if (icms->len < 9 || memcmp(icms->data, ENC_MAGIC, 8) || !memchr(icms->data + 8, 0, icms->len - 8))
        return E_NOT_ENCRYPTED;
    oid = (const char *)icms->data + 8;
    if (!(rcp = find_by_eku(ctx, oid))) return E_NOT_RECIPIENT;
    ol = strlen(oid) + 1;
    data->len = icms->len - (int)(8 + ol);
    data->data = malloc(data->len > 0 ? data->len : 1);
    memcpy(data->data, icms->data + 8 + ol, data->len);
    keystream_xor(rcp, oid, data->data, data->len);
    return 0;
}

uint32_t VCERT_CmsBlkDecryptFile(void *ctx, flag_param_t *p, const char *icms, const char *data, void *res)
{
    mem_blk_t i = {0, NULL}, o = {0, NULL};
    uint32_t rc;
    if (!read_file(icms, &i)) return E_OPEN_INFILE;
    rc = VCERT_CmsBlkDecryptMem(ctx, p, &i, &o, res);
    if (rc == 0) rc = write_file(data, &o);
    free(i.data); free(o.data);
    return rc;
}

/* The managed side hands an uninitialised buffer: nothing here to free. */
void VCERT_FreeDecryptResult(void *ctx, void *res) {}

/* ---- streamed hash ---- */
uint32_t VCERT_StrHashInitMem(void *ctx, const char *alg, void **h)
{
    sha256_t *c = malloc(sizeof *c);
    sha_init(c);
    *h = c;
    return 0;
}

uint32_t VCERT_StrHashUpdateMem(void *ctx, void **h, mem_blk_t *data)
{
    if (!h || !*h) return E_PARAM;
    if (data->len > 0) sha_update(*h, data->data, data->len);
    return 0;
}

uint32_t VCERT_StrHashFinalMem(void *ctx, void **h, mem_blk_t *hash)
{
    if (!h || !*h) return E_PARAM;
    hash->data = malloc(32);
    hash->len = 32;
    sha_final(*h, hash->data);
    free(*h);
    *h = NULL;
    return 0;
}

uint32_t VCERT_StrHashFile(void *ctx, const char *alg, const char *path, mem_blk_t *hash)
{
    unsigned char buf[65536];
    size_t n;
    sha256_t c;
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return E_OPEN_INFILE;
    sha_init(&c);
    while ((n = fread(buf, 1, sizeof buf, f)) > 0) sha_update(&c, buf, n);
    fclose(f);
    hash->data = malloc(32);
    hash->len = 32;
    sha_final(&c, hash->data);
    return 0;
}
