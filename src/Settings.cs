/*
 * Reads the settings file from the APPDATA directory on first need and exposes the width, download
 * tool path and data directories as statics. Load runs lazily from WidthPixels and stops at the
 * first bad or missing entry, recording why in ParseError and leaving Success false. On every path
 * the width ends up non-negative, so Load runs only once.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace SalesVizu
{
    public class Settings
    {
        /// <summary>
        /// Starts with a separator so it can be appended straight onto userDir.
        /// </summary>
        public static readonly String fileName = Path.DirectorySeparatorChar + "SalesVizuSettings.txt";

        public static String userDir = null;
        public static String ParseError = "";

        /// <summary>
        /// -1 means not loaded yet; the first read of WidthPixels triggers Load.
        /// </summary>
        static Int32 widthPixels = -1;

        public static Int32 WidthPixels { get {
            if (widthPixels < 0)
                Load();
            return widthPixels;
        } }

        public static String WgetBinary = "";
        public static String DataDir = null;
        public static String IncomingDir = null;

        public static bool Success = false;

        static void Load()
        {
            userDir = Environment.GetEnvironmentVariable("APPDATA");
            try
            {
                if (!File.Exists(userDir + fileName))
                {
                    ParseError += "File not found";
                    throw new Exception();
                }

                using var R = new StreamReader(userDir + fileName);
                while (!R.EndOfStream)
                {
                    // Splitting on every '=' keeps only the text up to the next '=' as the value:
                    // DataDir=C:\a=b yields C:\a. Keys must match exactly, and unknown keys are
                    // ignored.
                    var parts = R.ReadLine().Split('=');
                    if (parts[0] == "Width")
                    {
                        // Width=1280 gives 1280; values above 1900 are rejected.
                        if (!Int32.TryParse(parts[1], out widthPixels))
                        {
                            ParseError += "Could not parse Width=INTEGER" + Utils.newLine;
                            throw new Exception();
                        }
                        if (widthPixels > 1900)
                        {
                            ParseError += "Width must be <= 1900" + Utils.newLine;
                            throw new Exception();
                        }
                    }
                    else if (parts[0] == "Wget")
                        WgetBinary = parts[1];
                    else if (parts[0] == "DataDir")
                    {
                        DataDir = parts[1];
                        if (!Directory.Exists(DataDir))
                        {
                            ParseError += "DataDir " + DataDir + " does not exist";
                            throw new Exception();
                        }
                        // DataDir must also hold at least one file matching LoadSales.pattern.
                        if (Directory.EnumerateFiles(DataDir, LoadSales.pattern).ToArray().Length == 0)
                        {
                            ParseError += "no sales files matching " + LoadSales.pattern + " in " + DataDir;
                            throw new Exception();
                        }
                    }
                    else if (parts[0] == "IncomingDir") {
                        IncomingDir = parts[1];
                        if (!Directory.Exists(IncomingDir)) {
                            ParseError += "IncomingDir " + IncomingDir + " does not exist";
                            throw new Exception();
                        }
                    }
                }
                R.Close();

                // Width and DataDir are required; Wget and IncomingDir may be left out.
                if (widthPixels < 0)
                {
                    widthPixels = 1900;
                    ParseError += "Did not find Width=INTEGER" + Utils.newLine;
                    throw new Exception();
                }
                if (DataDir == null)
                {
                    ParseError += "Did not find DataDir=PathToDirectory" + Utils.newLine;
                    throw new Exception();
                }
                // Reached only when every line and both required keys have passed.
                Success = true;
            }
            catch (Exception e)
            {
                // A failure no check above explains, such as a key without '=', gives its own reason.
                if (ParseError == "")
                    ParseError = e.Message;
                // Any failure still sets a width of 1900, so callers of WidthPixels get a value
                // and Load is not run again.
                widthPixels = 1900;
            }
        }
    }
}
