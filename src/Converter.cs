using System;
using System.IO;

namespace ConsoleApp1
{
    /// <summary>
    /// Converter class
    /// </summary>
    class Converter
    {
        /// <summary>
        /// Convert a raw diagnostic persistency file to 1B format
        /// 
        /// Raw format:
        /// 11 44 00 23 03 FF 00 0A 01 1B 2F CE 13 20 11 51 19 01 . . . . . . . . . . . . . . . . .
        /// 00 00 00 00 01 00 00 00 10 20 07 D0 00 00 00 3D 00 16 00 FF FF FF FF FF FF FF FF FF FF
        /// FF FF FF FF FF FF FF FF FF FF FF FF FF FF 01 00 0A 20 00 00 00 00 00 00 00 FF FF FF FF
        /// FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF
        /// FF FF FF FF FF FF 01 01 10 10 00 00 00 00 00 00 00 FF FF FF FF FF FF FF FF FF FF FF FF
        /// FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 02 01 10
        /// 30 00 03 00 07 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF 03 01 06
        /// 25 00 00 00 00 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF
        /// FF FF FF FF FF FF FF FF FF FF FF 04 00 00 01 19 00 00 00 A8 57 49 01 16 00 00 00 00 00
        /// 01 00 00 00 10 20 07 D0 00 00 00 3D 00 FF 00 C0 C0 C0 80 80 80 C0 C0 C0 80 80 80 FF FF
        /// FF FF FF FF 00 05 0A 20 00 00 00 00 00 01 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00
        /// 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 06 01 10 10 04 00 00 00 00 01 00
        /// 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 01
        /// 01 01 01 07 01 10 30 06 00 00 05 00 00 00 00 01 00 00 00 00 00 00 00 00 00 00 00 00 00
        /// 00 00 00 00 00 00 00 00 00 00 00 00 00 08 01 06 25 04 00 00 00 00 01 00 00 00 00 00 00
        /// 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 DA E4 51
        ///    
        /// Cooked format (.1B):
        /// 01 Data entry
        /// 01 Version of 1B record
        /// 00 Record mode
        /// 1B Header length
        /// 2F CE 13 20 11 51 19 01  Timestamp
        /// 00 00 00 00 01 00 00 00 10 20 07 D0  Failsafe data, 12 bytes
        /// 00 00 00 3D 00 16 00 FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF FF  Failsafe records
        /// </summary>
        /// <param name="src">Input file path and name</param>
        /// <param name="dest">Output file path and file name</param>
        public static void Rip1b(string src, string dest)
        {
            using FileStream fs = new FileStream(src, FileMode.Open, FileAccess.Read);

            // Read header data bytes
            int b, c, d, e;
            b = fs.ReadByte();  // Data entry (0x01)
            c = fs.ReadByte();  // Version of 1B record (0x01)
            d = fs.ReadByte();  // Record mode (0x00)
            e = fs.ReadByte();  // Header length (0x1B)

            // Holds the 308-byte record plus every failsafe byte copied before the 3F 01 stop
            // pair; output longer than this buffer throws IndexOutOfRangeException.
            byte[] buf = new byte[1000000];
            int idx = 0;
            // Slides a four-byte window one byte at a time until it matches 01 01 00 1B; if the
            // input ends first, idx stays 0 and an empty output file is written.
            while (e != -1/*EOF*/)
            {
                string x1, x2, x3, x4;
                // Formatting each byte as two hex digits turns the compare into string equality; a
                // -1 from an earlier end of file formats as FFFFFFFF and can never match.
                x1 = string.Format("{0:X2}", b);
                x2 = string.Format("{0:X2}", c);
                x3 = string.Format("{0:X2}", d);
                x4 = string.Format("{0:X2}", e);

                // Check if datatype is correct, 1B version 0x01
                if ((x1 == "01") && (x2 == "01") && (x3 == "00") && (x4 == "1B"))
                {
                    // Do fixed reads from input to output
                    buf[0] = (byte)b;
                    buf[1] = (byte)c;
                    buf[2] = (byte)d;
                    buf[3] = (byte)e;

                    // Read 304 bytes (fixed size).
                    // 1B (v1) record is 308 bytes long.
                    fs.Read(buf, 4, 304);
                    // Four header bytes plus 304 read bytes gives 308. The Read return value is
                    // ignored, so a short file leaves zeros in the unread part but idx is still
                    // 308.
                    idx = 308;

                    // Do variable reads: Failsafe record length
                    // Get next two bytes and stop if we are at the end
                    b = fs.ReadByte();   // FAilsafe records length
                    // The copy keeps a two-byte lookahead: b is the byte about to be written and c
                    // the next one, so the 3F 01 pair is seen before its first byte is copied.
                    c = fs.ReadByte();   // Failsafe record version

                    while (b != -1)
                    {
                        x1 = string.Format("{0:X2}", b);
                        x2 = string.Format("{0:X2}", c);

                        // Neither byte of the stop pair is written. Example: a stream of 00 16 3F
                        // 01 writes 00 16 only.
                        if ((x1 == "3F") && (x2 == "01"))    // Failsafe records length (3F = 63)
                                                             // If those where values in failsafe record length position
                        {
                            // Stop copying when 3F 01 are encountered
                            break;
                        }

                        // If the input ends before 3F 01 appears, the loop stops on b == -1, after
                        // the last byte has been written.
                        buf[idx++] = (byte)b;
                        b = c;
                        c = fs.ReadByte();    // Read next byte
                    }

                    // Only the first matching header is converted; any later data in the input is
                    // never read.
                    break;
                }

                // Inspect next 4 bytes on next round
                b = c;
                c = d;
                d = e;
                // When the read hits end of file, e becomes -1 and the outer loop ends without
                // another header check.
                e = fs.ReadByte();
            }

            // Write to master file
            using FileStream mast = new FileStream(dest, FileMode.Create, FileAccess.Write);
            // The output file is created even when no header was found, so a failed search still
            // replaces dest with an empty file.
            mast.Write(buf, 0, idx);

            // Close files
            fs.Close();
            mast.Close();
        }

        
    }
}
