using System;

namespace Engine
{
    /// <summary>
    /// Engine log output, written to the console.
    /// </summary>
    public static class Logger
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }
}
