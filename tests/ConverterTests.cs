/*
 * Checks the byte converter end to end, both through the program's entry point with captured
 * console output and directly through Converter.Rip1b. Each test writes raw input built from byte
 * pieces into its own temporary directory. It then compares the output with expected bytes,
 * covering the header search, the stop pair, too few arguments and input with no header. It also
 * checks that the file-comparison helper compares raw bytes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ConsoleApp1
{
    public class ConverterTests
    {
        static readonly byte[] header = { 0x01, 0x01, 0x00, 0x1B };
        /// <summary>
        /// Holds 304 bytes that count up and wrap at 256, so index 300 holds (byte)300 = 44.
        /// </summary>
        static readonly byte[] record = Enumerable.Range(0, 304).Select(i => (byte)i).ToArray();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a separate directory and
        /// files like "raw" never collide.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Start the program through its entry point and return what it printed
        /// </summary>
        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The argument array is wrapped in an object array so Main receives it as its
                // single string[] parameter rather than as spread arguments.
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring here keeps later tests' console output intact even when the entry
                // point throws.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        string Write(string name, params byte[][] parts)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, parts.SelectMany(p => p).ToArray());
            return path;
        }

        [Fact]
        public void ConvertWritesRecordAndFailsafeBytesUpToStopPair()
        {
            // A leading 01 makes the header search slide past a partial match; 3F 02 is not a stop
            string raw = Write("raw", new byte[] { 0x11, 0x01 }, header, record,
                new byte[] { 0x00, 0x16, 0x3F, 0x02, 0x3F, 0x01, 0xAA, 0xBB });
            // Expected output starts at the header, so the leading 11 01 is dropped. It stops
            // before 3F 01, so 3F 01 AA BB never appears.
            string expected = Write("expected", header, record, new byte[] { 0x00, 0x16, 0x3F, 0x02 });
            string dest = Path.Combine(dir, "out");

            string printed = Run(raw, dest);

            UnitTests.TwoFilesEqualContents(dest, expected);
            Assert.Equal($"Converting {raw} to {dest}{Environment.NewLine}Succesfully done{Environment.NewLine}", printed);
        }

        [Fact]
        public void FewerThanTwoArgumentsRunsNothing()
        {
            string raw = Write("raw", header, record);
            string dest = Path.Combine(dir, "out");

            Assert.Equal("", Run(raw));
            // An empty source path also counts as too few arguments.
            Assert.Equal("", Run("", dest));
            Assert.False(File.Exists(dest));
        }

        [Fact]
        public void InputWithoutHeaderGivesEmptyOutput()
        {
            // The last header byte is 1C instead of 1B, and the trailing 01 01 00 is cut short, so
            // no header is ever matched.
            string raw = Write("raw", new byte[] { 0x01, 0x01, 0x00, 0x1C, 0x01, 0x01, 0x00 });
            string dest = Path.Combine(dir, "out");

            Run(raw, dest);

            // The destination file is still created even though it stays empty.
            Assert.Empty(File.ReadAllBytes(dest));
        }

        [Fact]
        public void InputEndingBeforeStopPairKeepsEveryFailsafeByte()
        {
            string raw = Write("raw", header, record, new byte[] { 0x00, 0x16, 0xAA, 0xBB });
            string dest = Path.Combine(dir, "out");

            Converter.Rip1b(raw, dest);

            Assert.Equal(header.Concat(record).Concat(new byte[] { 0x00, 0x16, 0xAA, 0xBB }), File.ReadAllBytes(dest));
        }

        [Fact]
        public void TwoFilesEqualContentsThrowsOnlyWhenBytesDiffer()
        {
            // Identical contents must not throw.
            UnitTests.TwoFilesEqualContents(Write("a", record), Write("b", record));

            // A lone surrogate, an odd last byte and a byte-order mark all differ as bytes
            Assert.Throws<InvalidDataException>(() => UnitTests.TwoFilesEqualContents(Write("c", new byte[] { 0xD8, 0x00 }), Write("d", new byte[] { 0xD8, 0x01 })));
            Assert.Throws<InvalidDataException>(() => UnitTests.TwoFilesEqualContents(Write("e", new byte[] { 0x00, 0x41, 0x01 }), Write("f", new byte[] { 0x00, 0x41, 0x02 })));
            Assert.Throws<InvalidDataException>(() => UnitTests.TwoFilesEqualContents(Write("g", new byte[] { 0xFE, 0xFF, 0x00, 0x41 }), Write("h", new byte[] { 0x00, 0x41 })));
        }
    }
}
