/*
 * Holds the display currency and the dollar exchange rates, and converts internal values to the
 * chosen currency by a fixed dollar factor times the rate. Rates start at zero and are filled by
 * FetchRates, which downloads two pages through an external command and scrapes the number after a
 * token. Buttons hides the euro and pound choices while their rate is still zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

namespace SalesVizu
{
    public class Currency
    {
        const Single MSP2Dollars = 0.008470013f;

        public enum Type { Dollars, Euros, Pounds }

        public static Type type = Type.Dollars;

        public static String Symbol { get {
            switch (type) {
                case Type.Dollars: return "$";
                case Type.Euros: return "€";
                case Type.Pounds: return "£";
            }
            throw new NotImplementedException();
        } }

        /// <summary>
        /// For euros or pounds this stays zero until a rate has been fetched.
        /// </summary>
        public static Single MSP2Currency { get {
            switch (type) {
                case Type.Dollars: return MSP2Dollars;
                case Type.Euros: return MSP2Dollars * DollarsToEUR;
                case Type.Pounds: return MSP2Dollars * DollarsToGBP;
            }
            throw new NotImplementedException();
        } }

        public static Single DollarsToEUR = 0.0f;
        public static Single DollarsToGBP = 0.0f;

        public static void Draw()
        {
            // Only euros and pounds print a line; with a euro rate of 0.9 it reads 1 $ = 0.9000 €.
            var rate = (type == Type.Dollars) ? 0.0f // To avoid a warning
                : ((type == Type.Euros) ? DollarsToEUR
                : ((type == Type.Pounds) ? DollarsToGBP : 0.0f));
            if (type != Type.Dollars)
                MelradexGame.DrawStringOutlinedNotCentered("1 $ = " + rate.ToString("0.0000") + " " + Symbol,
                    new Vector2(35, Buttons.ButtonDollarBottom + 5), Color.White, 1.0f, 1);
        }

        public static void FetchRates()
        {
            try
            {
                // Get temp dir name
                var TMP = System.Environment.GetEnvironmentVariable("TMP");

                var fileEUR = TMP + Path.DirectorySeparatorChar + "rateUSDEUR.html";
                var urlEUR = "http://finance.yahoo.com/q/bc?s=USDEUR=X";
                
                var fileGBP = TMP + Path.DirectorySeparatorChar + "rateUSDGBP.html";
                var urlGBP = "http://finance.yahoo.com/q/bc?s=USDGBP=X";

                // Each rate falls back to zero on its own failure, so one missing rate still
                // leaves the other usable.
                DollarsToEUR = FetchRate(urlEUR, fileEUR, "yfs_l10_usdeur");
                DollarsToGBP = FetchRate(urlGBP, fileGBP, "yfs_l10_usdgbp=x");
            }
            catch (Exception) { }
        }

        static Single FetchRate(String url, String file, String token)
        {
            try
            {
                // Runs the configured download tool with the URL and an -O output path, then reads
                // the file at that path.
                MelradexGame.LaunchSystemCommand(Settings.WgetBinary, url + " -O \"" + file + "\"", true, true);
                using var R = new StreamReader(file);

                // <td class="yfnc_tabledata1"><span id="yfs_l10_usdeur=x">0.7333</span></td>
                // <td class="yfnc_tabledata1"><span id="yfs_l10_usdgbp=x">0.6505</span></td>

                while (!R.EndOfStream)
                {
                    var line = R.ReadLine();
                    // Keeps the text between the first '>' and the next '<' after the token: from
                    // TOKEN">0.9</span> it takes 0.9. Invariant culture makes the dot the decimal
                    // mark in every locale.
                    if (line.Contains(token))
                    {
                        var i = line.IndexOf(token);
                        line = line.Remove(0,i);
                        line = line.Split('>')[1];
                        line = line.Split('<')[0];
                        return Single.Parse(line, CultureInfo.InvariantCulture);
                    }
                }
                R.Close();
            }
            catch (Exception) { }
            // A missing file, no matching line or an unparsable number all give zero, which the
            // rest of the program treats as no rate.
            return 0.0f;
        }
    }
}
