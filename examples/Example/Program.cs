/*
 * Runs a console example that takes an INI path, a licence file path and a key. It prints the INI
 * document as CompressedStream parses and rewrites it, passes the licence file and key to
 * LicenseManager2 and prints what comes back. It then shows the same text in a MessageBoxForm.
 */
using System;
using System.IO;
using System.Windows.Forms;
using HardwareInfo;
using Licensing;
using LoadingScreen;

// Usage: Example.exe settings.ini licence.dat KEY
internal static class Program
{
    private static int Main(string[] args)
    {
        // A wrong argument count exits with code 2; a completed run returns 0.
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Example.exe settings.ini licence.dat KEY");
            return 2;
        }

        Console.WriteLine("INI document:");
        // The INI text is fully parsed inside the CompressedStream constructor before WriteTo
        // prints it.
        new CodeWriters.CompressedStream(new CodeWriters.IniLineReader(new StreamReader(args[0]))).WriteTo(Console.Out);

        LicenseManager2.LoadLicenseFile(args[1]);
        bool valid = LicenseManager2.IsValidKey(args[2]);
        string code = LicenseManager2.BuildFeatureCode(true, true, true, true);
        string outcome = "Licence file: " + LicenseManager2.GetLicenseData().Length + " bytes\nKey valid: " + valid + "\nFeature code: " + code;
        Console.WriteLine(outcome);

        using (MessageBoxForm form = new MessageBoxForm())
        {
            form.MessageBoxCaption = "Licence check";
            form.MessageBoxText = outcome;
            // The form closes itself after a moment, so the example also ends without a click.
            Timer timer = new Timer { Interval = 1500 };
            timer.Tick += (sender, e) => form.Close();
            timer.Start();
            Application.Run(form);
        }
        return 0;
    }
}
