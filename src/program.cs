/*
 * Command-line entry point that passes the first two arguments to Converter.Rip1b as input and
 * output paths, reporting progress on the console.
 */
using System;

namespace ConsoleApp1
{
    class Program
    {

        static void Main(string[] args)
        {
            // With fewer than two arguments, or an empty one, nothing is converted or printed;
            // extra arguments are ignored.
            if( args.Length >= 2 && !string.IsNullOrEmpty(args[0]) && !string.IsNullOrEmpty(args[1]) )
            {
                string source = args[0];
                string to1B = args[1];
                Console.WriteLine(string.Format("Converting {0} to {1}", source, to1B));

                Converter.Rip1b(source, to1B);

                Console.WriteLine("Succesfully done");
            }
        }
    }
}
