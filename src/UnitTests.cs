using System;
using System.IO;

namespace ConsoleApp1
{
    class UnitTests
    {
        /// <summary>
        /// Test 1b creation
        /// </summary>
        public static void TestLorronia()
        {
            string src = @"D:\dev\1bfiles\generalPersistencyData_DiagnosticSWTController_lorronia";
            string master = @"D:\dev\1bfiles\lorronia_1b.hex";

            // Create output to 1b
            string dest = @"D:\dev\1bfiles\1b_genreated_lorretix_lorronia";

            // Create 1b file
            Converter.Rip1b(src, dest);

            // Compare our new one with the master
            TwoFilesEqualContents(dest, master);
        }

        /// <summary>
        /// Test 1b creation
        /// </summary>
        public static void Test02jul()
        {
            string src = @"D:\dev\1bfiles\generalPersistencyData_DiagnosticSWTController_02jul";
            string master = @"D:\dev\1bfiles\02jul.hex";

            // Create output to 1b
            string dest = @"D:\dev\1bfiles\1b_genreated_lorretix_02jul";

            // Create 1b file
            Converter.Rip1b(src, dest);

            // Compare our new one with the master
            TwoFilesEqualContents(dest, master);
        }

        /// <summary>
        /// Check if two files of arbitrary size are equal
        /// </summary>
        /// <param name="f1">File 1 path</param>
        /// <param name="f2">File 2 path</param>
        /// <exception cref="InvalidDataException">Thrown if the contents differ</exception>
        public static void TwoFilesEqualContents(string f1, string f2)
        {
            // Both files are read whole and compared byte by byte
            var cont1 = File.ReadAllBytes(f1);
            var cont2 = File.ReadAllBytes(f2);

            if (!cont1.AsSpan().SequenceEqual(cont2))
            {
                // Only a content mismatch throws
                throw new InvalidDataException("Files differ!");
            }
        }
    }
}
