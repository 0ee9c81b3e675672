/*
 * Builds a reversible character shift: each character's code is increased by the code of the
 * matching character of a repeating key (either the built-in constant or a caller's password), and
 * decryption subtracts the same codes. A product key is derived from a username and the part of an
 * email before its '@'. Both inputs are stripped to digits and uppercase letters, combined and
 * interleaved with their own reverse, then used as the password to encrypt a fixed 20-character
 * string. The shifted character codes index two lookup tables to produce a hyphenated key, and
 * validation regenerates that key and compares it. When Debug.Enabled is set, each method reports
 * to Debug.Update on entry and exit.
 */
using System;
using System.Text;

namespace WelnoRix
{
    //----------> This Class Can:
    //
    // Encrpyt
    // Decrypt
    // ValidateProductKey
    // GenerateProductKey
    //
    //----------------------------------------------------------

    class Security
    {
        /// <summary>
        /// Default key for the one-argument encrypt and decrypt; both walk it from its first
        /// character, so text must be decrypted with the same key it was encrypted with.
        /// </summary>
        private const string KEY = "J15$rjET56Ozr";

        public string encrypt(string newtext)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Security", "encrypt");
            }
            StringBuilder Final = new StringBuilder();
            Int32 p = 0;
            char chr = ' ';

            if (newtext == null) newtext = "";

            for (int i = 0; i < newtext.Length; i++)
            {
                // Key characters are cycled, e.g. with key "AB" the text "CCC" becomes codes
                // 67+65, 67+66, 67+65.
                chr = Convert.ToChar(Convert.ToInt32(newtext[i]) + Convert.ToInt32(KEY[p]));
                Final.Append(chr);
                p++;
                if (p > KEY.Length - 1) p = 0;
            }
            // A char 255 is appended after the shifted text, so a null or empty input yields just
            // this one character.
            Final.Append(Convert.ToChar(255));

            if (Debug.Enabled)
            {
                Debug.Update("Security", "encrypt");
            }

            return Final.ToString();
        }

        /// <summary>
        /// Same scheme as encrypt(string) but cycles through the caller's password;
        /// GenerateProductKey relies on this overload.
        /// </summary>
        public string encrypt(string newtext, string password)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Security", "encrypt");
            }

            StringBuilder Final = new StringBuilder();
            Int32 p = 0;
            char chr = ' ';

            if (newtext == null) newtext = "";


            for (int i = 0; i < newtext.Length; i++)
            {
                chr = Convert.ToChar(Convert.ToInt32(newtext[i]) + Convert.ToInt32(password[p]));
                Final.Append(chr);
                p++;
                if (p > password.Length - 1) p = 0;
            }
            Final.Append(Convert.ToChar(255));

            if (Debug.Enabled)
            {
                Debug.Update("Security", "encrypt");
            }

            return Final.ToString();
        }

        /// <summary>
        /// Convert.ToChar throws OverflowException when a difference is negative, so the input must
        /// come from encrypt with the same password.
        /// </summary>
        public string decrypt(string newtext, string Password)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Security", "decrypt");
            }

            StringBuilder Final = new StringBuilder();
            Int32 p = 0;
            char chr = ' ';

            for (int i = 0; i < newtext.Length; i++)
            {
                chr = Convert.ToChar(Convert.ToInt32(newtext[i]) - Convert.ToInt32(Password[p]));
                Final.Append(chr);
                p++;
                if (p > Password.Length - 1) p = 0;
            }

            if (Debug.Enabled)
            {
                Debug.Update("Security", "decrypt");
            }

            return Final.ToString();
        }

        /// <summary>
        /// Inverse of encrypt(string), subtracting the KEY codes in the same cycling order.
        /// </summary>
        public string decrypt(string newtext)
        {

            if (Debug.Enabled)
            {
                Debug.Update("Security", "decrypt");
            }


            StringBuilder Final = new StringBuilder();
            Int32 p = 0;
            char chr = ' ';

            for (int i = 0; i < newtext.Length; i++)
            {
                chr = Convert.ToChar(Convert.ToInt32(newtext[i]) - Convert.ToInt32(KEY[p]));
                Final.Append(chr);
                p++;
                if (p > KEY.Length - 1) p = 0;
            }

            if (Debug.Enabled)
            {
                Debug.Update("Security", "decrypt");
            }

            return Final.ToString();
        }

        public bool ValidateProductKey(string Username, string Email, string key)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Security", "ValidateProductKey", Username + "," + Email, true);
            }

            // A null key returns false without generating anything; otherwise the comparison is
            // exact and case-sensitive.
            if (key != null)
            {
                string generatedkey = GenerateProductKey(Username, Email);
                if (generatedkey == key && generatedkey.Length > 0) return true;
                else return false;
            }
            else return false;
        }

        public string GenerateProductKey(string Username, string Email)
        {
            if (Debug.Enabled)
            {
                Debug.Update("Security", "GenerateProductKey");
            }

            string password = "";
            string newstring = "";
            string key = "";
            bool addhypen = false;
            Int32 asci;
            // The fixed text encrypted below; its 20 characters supply the 20 codes read by the
            // key loop.
            string numbers = "Q$PMwos#kIDJ%ufhY7GH";
            string letters = "8246274378246922437643793482463736263363984726423798323429742623699378326237437679843476783343694478763464849644796636837494643346764679348346649798436449746863798434867869436979473689744894638496373398346949378493649847764869942748663473464468364366349674";
            string set = "AUGNBAUDTGJLAULGPTEQWPTMZYTQWERTGHJKUTMPXVBYUJHNMJKTMPJHBVCFDXCUWERFDCVBGHYUJMNKJTMUJHGFVDUAQWEDFUAQWUZXCDFGHJTHYJMTUYTREUXFGBVGHNBVFGTHBVCFDUWWERTGHJUJGHNBVFRGCXUDFDGHNBHYJNKJMLKULKEDRTGFVCXDFGRTHYJUNBVGHYJUKMNHUKTLTKJHGFDUDEFRGHBVCDXUFGBVCXZUDFGHJHJNBVFD";

            Email = Email.Substring(0, Email.IndexOf("@"));
            for (int i = 0; i < Email.Length; i++)
            {
                asci = Convert.ToInt32(Email[i]);
                // Keeps codes 48–57 and 64–90 (digits, '@' and A–Z) and turns every other
                // character into '@'. Replace swaps every copy for a single '@', so the length and
                // index i stay valid. Lowercase letters are dropped, not uppercased.
                if (asci < 48 || asci > 90 || asci > 57 && asci < 64)
                {
                    Email = Email.Replace(Email[i].ToString(), "@");
                }
            }
            // Removing the '@' placeholders leaves only digits and uppercase letters, e.g.
            // "jo.SMITH" becomes "SMITH".
            Email = Email.Replace("@", string.Empty);
            for (int i = 0; i < Username.Length; i++)
            {
                asci = Convert.ToInt32(Username[i]);
                if (asci < 48 || asci > 90 || asci > 57 && asci < 64)
                {
                    Username = Username.Replace(Username[i].ToString(), "@");
                }
            }
            // The same filter applied to the username, e.g. "Jo Smith" becomes "JS".
            Username = Username.Replace("@", string.Empty);

            password = Username + Email;
            for (Int32 i = 0; i < password.Length; i++)
            {
                // Pairs each character with its mirror from the end, so "AB" becomes "ABBA" and
                // the result is twice as long.
                newstring = newstring + password[i] + password[password.Length - 1 - i];
            }
            // The interleaved string is the password, giving 20 shifted codes plus the 255 marker.
            password = encrypt(numbers, newstring);

            for (Int32 i = 0; i < 20; i = i + 2)
            {
                // Each shifted char code is used directly as a table index: even positions pick
                // from set, odd ones from letters.
                key = key + set.Substring(Convert.ToInt32(password[i]), 1);
                key = key + letters.Substring(Convert.ToInt32(password[i + 1]), 1);
                // addhypen flips each pass, so a hyphen follows the pairs at i = 2, 6, 10 and 14.
                // The i < 16 test prevents a trailing hyphen, giving five groups of four, e.g.
                // XXXX-XXXX-XXXX-XXXX-XXXX.
                if (addhypen && i < 16)
                {
                    addhypen = false;
                    key = key + "-";
                }
                else addhypen = true;
            }

            if (Debug.Enabled)
            {
                Debug.Update("Security", "GenerateProductKey");
            }

            return key;
        }


    }
}
