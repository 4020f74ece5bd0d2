using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("host: the start is not written yet");
            return 0;
        }
    }
}
