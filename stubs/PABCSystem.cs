// Stand-in for the PascalABC.NET system unit, which no package registry serves: only the members
// that SAC calls, each doing what its callers rely on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PABCSystem
{
    public static class PABCSystem
    {
        public static void Write(object a) => Console.Write(a);

        public static void Writeln(object a) => Console.WriteLine(a);

        public static void WritelnFormat(string format, params object[] args) => Console.WriteLine(format, args);

        /// <summary>
        /// n copies of c; none when n is below 1.
        /// </summary>
        public static string aup(char c, int n) => new string(c, Math.Max(n, 0));

        public static string ReadlnString(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine();
        }

        public static void Readln() => Console.ReadLine();

        public static bool TryStrToInt(string s, ref int value) => int.TryParse(s, out value);

        /// <summary>
        /// Ends the process.
        /// </summary>
        public static void Halt() => Environment.Exit(0);

        public static void Sleep(int ms) => Thread.Sleep(ms);

        public static IEnumerable<T> SeqGen<T>(int count, Func<int, T> f) => Enumerable.Range(0, count).Select(f);

        public static List<T> Lst<T>(params T[] a) => new List<T>(a);

        public static int Min(int a, int b) => Math.Min(a, b);

        public static int Ceil(double a) => (int)Math.Ceiling(a);

        /// <summary>
        /// An embedded resource of SAC.exe, whichever assembly started the process.
        /// </summary>
        public static Stream GetResourceStream(string name) => typeof(PABCSystem).Assembly.GetManifestResourceStream(name);
    }
}

namespace PABCSystem_implementation______
{
    public static class PABCSystem_implementation______
    {
        public static IEnumerable<T> Sorted<T>(IEnumerable<T> a) => a.OrderBy(x => x);
    }
}
