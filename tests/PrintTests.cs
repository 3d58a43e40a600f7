/*
 * Checks that a report template parsed from XML is laid out in numbered preview pages. The test
 * writes a windows-1251 template into a temp folder and builds a PrintEngine there. It points
 * CPrm.SrcFileName at the template, parses it, lays out SelectFragment's selected fragments with
 * Prepare at a size of 5, and then reads back the preview file named by CPrm.PrvFileName and its
 * page index.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using obveza.Print;
using Xunit;

namespace galvafen.Tests
{
    public class PrintTests
    {
        [Fact]
        public void ParsedTemplateIsLaidOutInNumberedPagesWithBlocksKeptWhole()
        {
            string dir = Path.Combine(Path.GetTempPath(), "print_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var enc = Encoding.GetEncoding(1251);
            File.WriteAllText(Path.Combine(dir, "rep.xml"), "<?xml version=\"1.0\" encoding=\"windows-1251\"?>\n<report>" +
                "<parameters><reportId>t</reportId><charwidth>15</charwidth><repname>Протокол</repname></parameters>" +
                "<title><![CDATA[Заголовок]]></title><pagetitle><![CDATA[Шапка]]></pagetitle>" +
                "<pagefooter><![CDATA[стр. $pageNum$ из $pageCount$]]></pagefooter><footer><![CDATA[Итог]]></footer>" +
                "<data><![CDATA[a1\na2\n$newPage\nb1\nb2\n$blockBegin\nk1\nk2\nk3\n$blockEnd\nc1\n]]></data></report>", enc);

            // The engine is built only for the effect of its construction; the object itself is
            // not kept.
            new PrintEngine(dir, Path.Combine(dir, "prn.cfg"), "АРМ");
            CPrm.SrcFileName = Path.Combine(dir, "rep.xml");
            new Parser().parse(ParseMode.pm_all);
            var prepare = new Prepare(enc, true);
            prepare.prepare(SelectFragment.selectedFragments(), 5);

            // Carriage returns are dropped so that line endings don't matter. Splitting on the
            // page separator "$p\n" gives one string per page; the last page has no separator
            // after it.
            var pages = File.ReadAllText(CPrm.PrvFileName, enc).Replace("\r", "").Split(new[] { "$p\n" }, StringSplitOptions.None);
            Assert.Equal(3, prepare.PagesCount);
            // As asserted: the title opens page 1 only, and $newPage ends page 1. The k1–k3 block
            // moves whole to page 3 instead of being split, page 2 ends with its filled-in page
            // footer, and page 3 opens with the page title and closes with the report footer.
            Assert.Equal(new[] { "Заголовок\na1\na2\n", "b1\nb2\nстр. 2 из 3\n", "Шапка\nk1\nk2\nk3\nc1\nИтог\n" }, pages);
            using (var index = new PreparedFilePagesIndexReader(CPrm.PrvFileName + "-index"))
                Assert.Equal(enc.GetByteCount(pages[0] + "$p\n" + pages[1] + "$p\n"), index.readPagePosition(3));
            Directory.Delete(dir, true);
        }
    }
}
