/*
 * Checks a license key: dashes are removed, the remaining 20 characters are split into a
 * 16-character body and a 4-character checksum, and the key passes only when the checksum
 * recomputed from the body matches. GetCheckSum turns each group of four characters into digits
 * and moves one shared counter forward by amounts taken from those digits. The counter's position
 * after each group gives one checksum character.
 */
using System;
using System.Linq;

namespace PrineNex.Common.SetupUtils
{
    public class LicensingUtils
    {
        /// <summary>
        /// Returns true only when the key, with its dashes removed and upper-cased, is exactly 20
        /// characters long and its last four equal GetCheckSum of its first 16. A null key throws
        /// at Replace, but Main passes only non-empty strings.
        /// </summary>
        internal static bool CheckKey(string LicenseKey)
        {
            string StrKey = LicenseKey;

            // Strip All Dashes
            StrKey = StrKey.Replace("-", "");

            // check input validation
            if (StrKey.Length != 20)
            {
                return false;
            }

            // Upper-casing lets lower-case letters reach the A–Z replacement in GetCheckSum;
            // without it they would make long.Parse throw there.
            StrKey = StrKey.ToUpper();

            // separate left 16 part from key
            string checksum = StrKey.Substring((StrKey.Length - 4), 4);
            StrKey = StrKey.Substring(0, 16);

            // Calculate Checksum
            if (GetCheckSum(StrKey).Equals(checksum))
                return true;
            return false;
        }

        ///''' <summary>
        ///''' Produces a 4 Character Checksum in order to validate the first 16 Digits of a Radregkey
        ///''' Please do not publish this algorithm.
        ///''' </summary>
        private static string GetCheckSum(string p_strKey)
        {
            int i, j;
            long Num;
            string StrCS, A, B, C, D, E, F, G, H, str = "";

            StrCS = p_strKey.Substring(0, 16);
            A = StrCS.Substring(0, 4);
            B = StrCS.Substring(4, 4);
            C = StrCS.Substring(8, 4);
            D = StrCS.Substring(12, 4);


            // Each letter A–Z is replaced by its decimal character code, so a group such as "A1B2"
            // becomes "651662". Groups then hold only digits and can be up to eight long, and any
            // other character makes long.Parse throw below.
            for (i = 65; i <= 90; i++)
            {
                A = A.Replace(Convert.ToChar(i).ToString(), i.ToString());
                B = B.Replace(Convert.ToChar(i).ToString(), i.ToString());
                C = C.Replace(Convert.ToChar(i).ToString(), i.ToString());
                D = D.Replace(Convert.ToChar(i).ToString(), i.ToString());
            }

            // Num is one counter shared by all four groups: each digit d at 1-based position i
            // moves it d*i steps through 1..9 then 65..90, with 10 jumping to 65 and 91 wrapping
            // to 1. For example, group "0001" moves it 4 steps from 1 to 5, so E is "5" and B
            // continues from 5.
            Num = 1;
            for (i = 1; i <= A.Length; i++)
            {
                for (j = 1; j <= long.Parse(A.Substring(i - 1, 1)) * i; j++)
                {
                    Num += 1;
                    if (Num == 10)
                        Num = 65;
                    if (Num == 91)
                        Num = 1;
                }
            }

            // Values 65–90 become that letter; anything else is a single digit 1–9, so every
            // checksum part is one character and '0' never occurs.
            if ((Num >= 65) && (Num <= 90))
            {
                char letterE = Convert.ToChar(Num);
                E = letterE.ToString();
            }
            else
            {
                E = Num.ToString();
            }
                

            for (i = 1; i <= B.Length; i++)
            {
                for (j = 1; j <= long.Parse(B.Substring(i - 1, 1)) * i; j++)
                {
                    Num += 1;
                    if (Num == 10)
                        Num = 65;
                    if (Num == 91)
                        Num = 1;
                }
            }

            if ((Num >= 65) && (Num <= 90))
            {
                char letterF = Convert.ToChar(Num);
                F = letterF.ToString();
            }
            else
            {
                F = Num.ToString();
            }
                

            for (i = 1; i <= C.Length; i++)
            {
                for (j = 1; j <= long.Parse(C.Substring(i - 1, 1)) * i; j++)
                {
                    Num += 1;
                    if (Num == 10)
                        Num = 65;
                    if (Num == 91)
                        Num = 1;
                }
            }

            if ((Num >= 65) && (Num <= 90))
            {
                char letterG = Convert.ToChar(Num);
                G = letterG.ToString();
            }
            else {
                G = Num.ToString();
            }
                

            for (i = 1; i <= D.Length; i++)
            {
                for (j = 1; j <= long.Parse(D.Substring(i - 1, 1)) * i; j++)
                {
                    Num += 1;
                    if (Num == 10)
                        Num = 65;
                    if (Num == 91)
                        Num = 1;
                }
            }


            if ((Num >= 65) && (Num <= 90))
            {
                char letterH = Convert.ToChar(Num);
                H = letterH.ToString();
            }
            else
            {
                H = Num.ToString();
            }
                

            str = E + F + G + H;

            return str;

        }
    }
}
