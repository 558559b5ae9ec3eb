using System;

namespace ReibootForAndroid.Helper
{
    /// <summary>
    /// The command line: "-toolkit" when started as a sub-program of the toolkit, and
    /// "-productname NAME" to name the product.
    /// </summary>
    public class StartupParameterHelper
    {
        public static StartupParameterHelper Instance { get; } = new StartupParameterHelper();

        public bool IsToolkit { get; private set; }

        public string ProductName { get; private set; }

        public void Init(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (string.Equals(args[i], "-toolkit", StringComparison.OrdinalIgnoreCase))
                {
                    IsToolkit = true;
                }
                else if (string.Equals(args[i], "-productname", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                {
                    ProductName = args[++i];
                }
            }
        }
    }
}
