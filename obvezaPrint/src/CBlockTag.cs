/*
 * Writes a block tag into a binary stream and later patches it in place with the block's length.
 * begin records the stream position and writes the tag with a zero length. end seeks back to that
 * position, rewrites the tag with the line count, and returns to the end of the stream. end does
 * nothing unless begin ran since the last end.
 */
using System.IO;

namespace obveza.Print
{
    public class CBlockTag
    {
        private CTagDsc Block;
        private readonly BinaryWriter Writer;

        //-------------------------------------------------
        public CBlockTag(BinaryWriter writer)
        //-------------------------------------------------
        {
            Writer = writer;
            Block.Tag = TagTypes.NONE;
        }//CBlockTag
        //-------------------------------------------------
        
        //-------------------------------------------------
        internal void begin(string dataLine, uint line)
        //-------------------------------------------------
        {
            Block.Tag = TagTypes.BLOCK;
            uint marginTag = ((uint)dataLine.Length > 12) ? (uint)(dataLine[12] - '0') : 0;
            Block.Line = line - marginTag;
            Block.BlockLen = 0;
            Block.Pos = (uint)Writer.BaseStream.Position;
            Block.WriteTag(Writer);
        }//begin
        //-------------------------------------------------
        
        //-------------------------------------------------
        internal void end(uint line)
        //-------------------------------------------------
        {
            if (Block.Tag != TagTypes.BLOCK) return;
            Block.BlockLen = line - Block.Line;
            Writer.Seek((int)Block.Pos, SeekOrigin.Begin);
            Block.Pos = 0;
            Block.WriteTag(Writer);
            // Returning to the end lets later tags append after everything already written.
            Writer.Seek(0, SeekOrigin.End);
            Block.Tag = TagTypes.NONE;
        }//end
        //-------------------------------------------------
    }//CBlockTag
    //-------------------------------------------------
}//obveza.Print
