/*
 * Keeps the game's files on disk: it encrypts and decrypts music files with a Rijndael cipher,
 * gzips and un-gzips single files, and reads and writes the settings, registration and per-skill
 * high-score files under general.SavePath. The settings, registration and score files hold fields
 * passed through security.encrypt, and the loaders cut them apart at char 255, so each Save method
 * and its matching Load method must keep the same field order. The SFX, Music and Difficulty
 * properties, and the BottomScore and TopScore properties, re-read their file on every access
 * instead of caching it. Reading Difficulty (or setting it) stores the skill that BottomScore and
 * TopScore use to pick which score file to load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.IO.Compression;

namespace WelnoRix
{
    /// <summary>
    /// Holds the registration values, the in-memory high-score table and the current skill for one
    /// instance, while the General and Security helpers are shared statics.
    /// </summary>
    class FileOperations
    {
        /// <summary>
        /// Busy flag for LoadHighScores; it is an instance field, so it only orders calls made on
        /// the same FileOperations object.
        /// </summary>
        private Boolean LoadingScore;

        /// <summary>
        /// Copies inputFile byte by byte through an encrypting CryptoStream into outputFile, which
        /// is created or overwritten; DecryptFile and DecryptFileToByteArray undo it with the same
        /// key bytes.
        /// </summary>
        private void EncryptFile(String inputFile, String outputFile)
        {
            String key;
            FileStream fsCrypt;
            FileStream fsIn;

            key = encryptkey;
            var ue = new UnicodeEncoding();
            // UTF-16 gives two bytes per character, and the same array is passed as both key and
            // IV below, so the string must produce 16 bytes to match Rijndael's default 128-bit
            // block; an 8-character string gives 2 × 8 = 16.
            byte[] Key = ue.GetBytes(key);
            using (fsCrypt = new FileStream(outputFile, FileMode.Create))
            {
                RijndaelManaged rmCrypto = new RijndaelManaged();
                // The CryptoStream wraps fsCrypt, so closing cs flushes the final padded block
                // into the output file before it is closed.
                using (CryptoStream cs = new CryptoStream(fsCrypt, rmCrypto.CreateEncryptor(Key, Key), CryptoStreamMode.Write))
                using (fsIn = new FileStream(inputFile, FileMode.Open))
                {
                    Int32 Data;
                    // ReadByte returns -1 at end of file, and any other value fits in a byte, so
                    // the cast keeps each byte as it is.
                    while ((Data = fsIn.ReadByte()) != -1)
                    {
                        cs.WriteByte((Byte)Data);
                    }
                    // These explicit Close calls run before the using blocks dispose the same
                    // streams; cs must close before fsCrypt so the final block is written while
                    // the file is still open.
                    fsIn.Close();
                    cs.Close();
                    fsCrypt.Close();
                }
            }
        }
        /// <summary>
        /// Reverses EncryptFile from inputFile into outputFile and returns false instead of
        /// throwing when anything fails, such as a missing file, a wrong key or bad padding; a
        /// partial outputFile may be left behind in that case.
        /// </summary>
        private Boolean DecryptFile(String inputFile, String outputFile)
        {
            String key;
            FileStream fsCrypt;
            FileStream fsOut;
            Boolean success;

            success = true;
            key = encryptkey;
            try
            {
                var ue = new UnicodeEncoding();
                byte[] Key = ue.GetBytes(key);
                // This opens the encrypted source; outputFile is only created after the decryptor
                // is set up, so a missing inputFile fails before any output exists.
                using (fsCrypt = new FileStream(inputFile, FileMode.Open))
                {
                    RijndaelManaged rmCrypto = new RijndaelManaged();
                    using (CryptoStream cs = new CryptoStream(fsCrypt, rmCrypto.CreateDecryptor(Key, Key), CryptoStreamMode.Read))
                    using (fsOut = new FileStream(outputFile, FileMode.Create))
                    {
                        Int32 Data;
                        // Decrypted bytes are read one at a time; a bad final block surfaces here
                        // or at cs.Close and is caught below.
                        while ((Data = cs.ReadByte()) != -1)
                        {
                            fsOut.WriteByte((Byte)Data);
                        }
                        fsOut.Close();
                        cs.Close();
                        fsCrypt.Close();
                    }
                }
            }
            catch
            {
                // Any exception from opening, decrypting or writing lands here, so callers only
                // see the flag.
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Decrypts Filename fully into StreamData and returns the count of valid bytes. Unlike
        /// DecryptFile it has no catch, so I/O and padding errors reach the caller.
        /// </summary>
        public UInt32 DecryptFileToByteArray(String Filename, ref Byte[] StreamData)
        {
            //Store the decrypted file in an array.  Return the size of the file in array

            String key;
            FileStream fsCrypt;

            key = encryptkey;
            StreamData = null;

            //Get the file size, will need it later.  The decrypted file will be smaller, so the array holds
            //unused bytes past the size returned.

            FileInfo fi = new FileInfo(Filename);
            // The encrypted length is an upper bound for the plaintext, since padding only adds
            // bytes; for example a 4096-byte file yields at most 4096 decrypted bytes.
            long StreamLength = fi.Length;

            //Set up decryption
            UnicodeEncoding ue = new UnicodeEncoding();
            Byte[] Key = ue.GetBytes(key);
            RijndaelManaged rmCrypto = new RijndaelManaged();
            int DataLength = 0, Count;
            using (fsCrypt = new FileStream(Filename, FileMode.Open, FileAccess.Read))
            using (CryptoStream cs = new CryptoStream(fsCrypt, rmCrypto.CreateDecryptor(Key, Key), CryptoStreamMode.Read))
            {
                // StreamData was set to null above, so Array.Resize creates a new array of
                // StreamLength bytes; bytes past the returned count stay zero.
                Array.Resize(ref StreamData, (int)StreamLength);

                //Read in the decrypted array and place in StreamData, a read at a time until the end
                while ((Count = cs.Read(StreamData, DataLength, (int)StreamLength - DataLength)) > 0)
                    DataLength += Count;

                cs.Close();
                fsCrypt.Close();
            }
            // DataLength is the running sum of every Read count, so it is the true plaintext size,
            // which callers must use instead of StreamData.Length.
            return (UInt32)DataLength;

        }
        /// <summary>
        /// Encrypts only LEVEL1.OGG into LEVEL1.OGE inside the MUSIC folder under
        /// general.ResourcePath; the .OGG file is left in place.
        /// </summary>
        public void EncryptMusicFiles()
        {
            EncryptFile(Path.Combine(Path.Combine(general.ResourcePath, "MUSIC"), "LEVEL1.OGG"), Path.Combine(Path.Combine(general.ResourcePath, "MUSIC"), "LEVEL1.OGE"));
        }
        /// <summary>
        /// Turns LEVEL2.OGE through LEVEL10.OGE back into .OGG files in the MUSIC folder.
        /// </summary>
        public void DecryptMusicFiles()
        {
            // The bounds 2 and 11 give i = 2, 3, …, 10, which is nine files; LEVEL1 is not part of
            // this loop.
            for (int i = 2; i < 11; i++)
            {
                if (DecryptFile(Path.Combine(Path.Combine(general.ResourcePath, "MUSIC"), "LEVEL" + i.ToString() + ".OGE"), Path.Combine(Path.Combine(general.ResourcePath, "MUSIC"), "LEVEL" + i.ToString() + ".OGG")))
                {
                    // The encrypted file is deleted only when DecryptFile reported success, so a
                    // failed level keeps its .OGE and can be retried.
                    File.Delete(Path.Combine(Path.Combine(general.ResourcePath, "MUSIC"), "LEVEL" + i.ToString() + ".OGE"));
                }
            }
        }
        /// <summary>
        /// Writes a gzip copy of fi next to it as name + ".gz", skipping files marked Hidden and
        /// files whose extension is already .gz; the source file is kept.
        /// </summary>
        public static void Compress(FileInfo fi)
        {
            // Get the stream of the source file.
            using (FileStream inFile = fi.OpenRead())
            {
                // Prevent compressing hidden and already compressed files.
                if ((File.GetAttributes(fi.FullName)
                    & FileAttributes.Hidden)
                        != FileAttributes.Hidden & fi.Extension != ".gz")
                {
                    // Create the compressed file.
                    using (FileStream outFile =
                                File.Create(fi.FullName + ".gz"))
                    {
                        // The true leaveOpen argument keeps outFile open after the GZipStream
                        // closes, which lets outFile.Length be read below.
                        using (GZipStream Compress = new GZipStream(outFile,CompressionMode.Compress, true))
                        {
                            // Copy the source file into the compression stream, and close it so the
                            // whole compressed file is written before its size is shown.
                            inFile.CopyTo(Compress);
                            // Closing the GZipStream flushes the gzip trailer into outFile;
                            // without this the length printed next would be short.
                            Compress.Close();

                            // fi.Length is the source size from the FileInfo, and outFile.Length
                            // is the finished compressed size.
                            Console.WriteLine("Compressed {0} from {1} to {2} bytes.",
                            fi.Name, fi.Length.ToString(), outFile.Length.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the un-gzipped content of fi to the same path minus its last extension,
        /// overwriting any file already there.
        /// </summary>
        public static void Decompress(FileInfo fi)
        {
            // Get the stream of the source file.
            using (FileStream inFile = fi.OpenRead())
            {
                // Get original file extension, for example
                // "doc" from report.doc.gz.
                string curFile = fi.FullName;
                // Strips fi.Extension from the full path, so for example "C:\\x\\report.doc.gz"
                // (Extension ".gz", 3 characters) becomes "C:\\x\\report.doc".
                string origName = curFile.Remove(curFile.Length - fi.Extension.Length);

                //Create the decompressed file.
                using (FileStream outFile = File.Create(origName))
                {
                    // The GZipStream owns inFile here, with no leaveOpen, and reads compressed
                    // bytes from it as CopyTo pulls them.
                    using (GZipStream Decompress = new GZipStream(inFile, CompressionMode.Decompress))
                    {
                        // Copy the decompression stream into the output file.
                        Decompress.CopyTo(outFile);

                        Console.WriteLine("Decompressed: {0}", fi.Name);

                    }
                }
            }
        }

        /// <summary>
        /// Reads settings.dat on every access and returns only its SFX value, which is 1 when the
        /// file does not exist.
        /// </summary>
        public int SFX
        {
            get
            {
                int getSFX, getMusic, getDifficulty;
                getSFX = 0;
                getMusic = 0;
                getDifficulty = 0;
                // LoadSettings overwrites all three locals, so the zero values above are only
                // there to satisfy ref definite assignment.
                LoadSettings(ref getSFX, ref getMusic, ref getDifficulty);
                if (Debug.Enabled) Debug.Update("FileOperations", "SFX_get", getSFX.ToString(), true);
                return getSFX;
            }
        }

        public int Music
        {
            get
            {
                int getSFX, getMusic, getDifficulty;
                getSFX = 0;
                getMusic = 0;
                getDifficulty = 0;
                LoadSettings(ref getSFX, ref getMusic, ref getDifficulty);
                if (Debug.Enabled) Debug.Update("FileOperations", "Music_get", getMusic.ToString(), true);
                return getMusic;
            }
        }
        /// <summary>
        /// The getter loads the stored difficulty and also records it in Skill, while the setter
        /// stores a value in Skill only; neither one writes settings.dat.
        /// </summary>
        public int Difficulty
        {
            get
            {
                int getSFX, getMusic, getDifficulty;
                getSFX = 0;
                getMusic = 0;
                getDifficulty = 0;
                LoadSettings(ref getSFX, ref getMusic, ref getDifficulty);
                // This is the side effect that BottomScore and TopScore depend on to choose the
                // hs<skill>.dat file.
                Skill = getDifficulty;
                if (Debug.Enabled) Debug.Update("FileOperations", "Difficulty_get", getDifficulty.ToString(), true);
                return getDifficulty;
            }
            // Setting only changes the in-memory Skill; SaveSettings must be called to keep the
            // value after a restart.
            set
            {
                //Key in on the difficulty setting to determine which file to use.
                Skill = value;
                if (Debug.Enabled) Debug.Update("FileOperations", "Difficulty_set", Skill.ToString(), true);

            }
        }
        /// <summary>
        /// Stores the three values in the properties only, without validating them or writing them
        /// to disk; SaveRegistration does both of those steps.
        /// </summary>
        public void setreginfo(String user, String eaddr, String regkey)
        {
            //Called from frmEnterPassword to set registration informtaion when user enters it
            if (Debug.Enabled) Debug.Update("FileOperations", "setreginfo", user + "," + eaddr + ",***");
            username = user;
            email = eaddr;
            registerkey = regkey;
            if (Debug.Enabled) Debug.Update("FileOperations", "setreginfo", user + "," + eaddr + ",***");
        }
        /// <summary>
        /// One-shot flag: reading true also clears it, so a second read returns false until the
        /// setter raises it again.
        /// </summary>
        public Boolean cancelreg
        {
            get
            {
                // The flag is reset before returning, so only the first reader after a set sees
                // true.
                if (_cancelreg)
                {
                    _cancelreg = false;
                    if (Debug.Enabled) Debug.Update("FileOperations", "cancelreg_get", "true", true);
                    return true;
                }
                else
                {
                    if (Debug.Enabled) Debug.Update("FileOperations", "cancelreg_get", "false", true);
                    return false;
                }
            }
            set
            {
                _cancelreg = value;
                if (Debug.Enabled) Debug.Update("FileOperations", "cancelreg_set", _cancelreg.ToString(), true);

            }
        }
        /// <summary>
        /// username, email and registerkey are plain wrappers over the private fields, and each one
        /// logs every access; registerkey logs "***" so the key itself never reaches the debug log.
        /// </summary>
        public string username
        {
            get
            {
                if (Debug.Enabled) Debug.Update("FileOperations", "username_get", _username, true);
                return _username;
            }
            set
            {
                _username = value;
                if (Debug.Enabled) Debug.Update("FileOperations", "username_set", _username, true);

            }
        }
        public string email
        {
            get
            {
                if (Debug.Enabled) Debug.Update("FileOperations", "email_get", _email, true);
                return _email;
            }
            set
            {
                _email = value;
                if (Debug.Enabled) Debug.Update("FileOperations", "email_set", _email, true);

            }
        }
        public string registerkey
        {
            get
            {
                if (Debug.Enabled) Debug.Update("FileOperations", "registerkey_get", "***", true);
                return _regkey;
            }
            set
            {
                _regkey = value;
                if (Debug.Enabled) Debug.Update("FileOperations", "registerkey_set", "***", true);
            }
        }
        /// <summary>
        /// Backing fields for the registration properties; they are null until LoadRegistration or
        /// setreginfo assigns them.
        /// </summary>
        private string _username;
        private string _email;
        private string _regkey;
        private Boolean _cancelreg;
        /// <summary>
        /// Runs security.ValidateProductKey on the current values on every read instead of caching
        /// the result; a null registerkey is false without calling the validator.
        /// </summary>
        public Boolean isRegistered
        {

            get
            {
                if (registerkey != null)
                {
                    if (security.ValidateProductKey(username, email, registerkey))
                    {
                        if (Debug.Enabled) Debug.Update("FileOperations", "isRegistered_get", "true", true);
                        return (true);
                    }
                    else
                    {
                        if (Debug.Enabled) Debug.Update("FileOperations", "isRegistered_get", "false", true);
                        return (false);
                    }

                }
                else
                {
                    if (Debug.Enabled) Debug.Update("FileOperations", "isRegistered_get", "false", true);
                    return (false);
                }
            }
        }


        /// <summary>
        /// Validates the three values first and only then writes them to reg.dat, shows a thank-you
        /// or failure message box, and returns the validation result.
        /// </summary>
        public Boolean SaveRegistration(String Username, String Email, String RegKey)
        {
            //Save registration information to file if it checks out ok
            if (Debug.Enabled) Debug.Update("FileOperations", "SaveRegistration", Username + "," + Email + ",***");

            // On failure no file is written, so any earlier reg.dat stays as it was.
            if (security.ValidateProductKey(Username, Email, RegKey))
            {
                //First store the username to file
                using (StreamWriter sw = new StreamWriter(Path.Combine(general.SavePath, "reg.dat")))
                {
                    // The order username, email, key must match the read order in
                    // LoadRegistration.
                    sw.Write(security.encrypt(Username));
                    sw.Write(security.encrypt(Email));
                    sw.Write(security.encrypt(RegKey));
                }
                if (Debug.Enabled) Debug.Update("FileOperations", "SaveRegistration", Username + "," + Email + ",***");
                // The message says the software will close, but this method only returns true;
                // closing the application is up to the caller.
                MessageBox.Show("Thank you for registering!  This software will now close to complete the registration process.", "Registration");
                return true;
            }
            else
            {
                if (Debug.Enabled) Debug.Update("FileOperations", "SaveRegistration", Username + "," + Email + ",***");
                MessageBox.Show("The software could not be registered with the information you provided.  Please verify that "
                + "your name, email address, and registration key all match the information that was provided to you when you purchased the software.", "Registration");
                return false;
            }
        }

        /// <summary>
        /// Fills username, email and registerkey from reg.dat when the file exists; otherwise they
        /// keep their current values.
        /// </summary>
        public void LoadRegistration()
        {
            String getFileContent;
            Int32 getStartIndex = -1;
            Int32 getLength = 0;
            String filename = Path.Combine(general.SavePath, "reg.dat");
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadRegistration");

            if (File.Exists(filename))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    getFileContent = sr.ReadToEnd();
                    //Get the username from within encyrpted text
                    getLength = getStartIndex + 1;
                    // Finds the char 255 ending the current field. For example, with start -1 the
                    // first field begins at 0; if the delimiter is at 12, Substring(0, 12) is
                    // decrypted and the next field begins at 13.
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    username = security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength));
                    //Get the email address from within encyrpted text
                    getLength = getStartIndex + 1;
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    email = security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength));
                    //Get the registration key from within encyrpted text
                    getLength = getStartIndex + 1;
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    registerkey = security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength));

                }
            }
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadRegistration", username + "," + email + ",***");

        }

        /// <summary>
        /// Overwrites the three ref arguments with defaults (SFX 1, Music 100, Difficulty 0) and
        /// then, when settings.dat exists, with its stored values in that order; the values passed
        /// in are only logged.
        /// </summary>
        public void LoadSettings(ref Int32 SFX, ref Int32 Music, ref Int32 Difficulty)
        {

            // This log shows the caller's incoming values, before they are replaced.
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadSettings", SFX.ToString() + "," + Music.ToString() + "," + Difficulty.ToString());
            String getFileContent;
            Int32 getStartIndex = -1;
            Int32 getLength = 0;

            //This is also the settings file. We need the settings before we can determine the selected skill, so
            //the skill setting is also separately stored as the last item of this file.
            SFX = 1;
            // These defaults remain whenever settings.dat is absent, which is the result the SFX,
            // Music and Difficulty getters return on a first run.
            Music = 100;
            Difficulty = 0;

            //If there is no file except initial defaults
            String filename = Path.Combine(general.SavePath, "settings.dat");


            // A file that exists but is short or malformed makes IndexOf return -1 and Substring
            // or Convert.ToInt32 throw, and nothing here catches it.
            if (File.Exists(filename))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    getFileContent = sr.ReadToEnd();
                    //Get the sound FX setting
                    getLength = getStartIndex + 1;
                    // The getLength/getStartIndex pair walks the file field by field the same way
                    // LoadRegistration does; getLength holds the start of the field, not a length.
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    SFX = Convert.ToInt32(security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength)));
                    //Get the music setting
                    getLength = getStartIndex + 1;
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    Music = Convert.ToInt32(security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength)));
                    //Get the Difficulty setting
                    getLength = getStartIndex + 1;
                    getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                    Difficulty = Convert.ToInt32(security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength)));
                }
            }
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadSettings", SFX.ToString() + "," + Music.ToString() + "," + Difficulty.ToString());
        }

        /// <summary>
        /// Overwrites settings.dat with SFX, Music and Difficulty in the order LoadSettings reads
        /// them.
        /// </summary>
        public void SaveSettings(Int32 SFX, Int32 Music, Int32 Difficulty)
        {

            //Save settings to file
            if (Debug.Enabled) Debug.Update("FileOperations", "SaveSettings", SFX.ToString() + "," + Music.ToString() + "," + Difficulty.ToString());
            using (StreamWriter sw = new StreamWriter(Path.Combine(general.SavePath, "settings.dat")))
            {
                sw.Write(security.encrypt(SFX.ToString()));
                sw.Write(security.encrypt(Music.ToString()));
                sw.Write(security.encrypt(Difficulty.ToString()));
            }

            if (Debug.Enabled) Debug.Update("FileOperations", "SaveSettings", SFX.ToString() + "," + Music.ToString() + "," + Difficulty.ToString());

        }

        /// <summary>
        /// Loads the score table for skill, inserts the new result at its ranked place, and
        /// rewrites hs&lt;skill&gt;.dat with all ten records.
        /// </summary>
        public void SaveHighScores(String Username, Int32 GameScore, String BestWord, Int32 BestWordScore, int skill)
        {
            //Save high score table to file
            if (Debug.Enabled) Debug.Update("FileOperations", "SaveHighScores", Username + "," + GameScore.ToString() + "," + BestWord + ",," + BestWordScore.ToString() + "," + skill.ToString());

            // One file per skill, for example skill 2 gives "hs2.dat".
            String filename = Path.Combine(general.SavePath, "hs" + skill.ToString() + ".dat");
            // With no file on disk, the insertion below works on whatever the instance arrays
            // already hold, which is nulls and zeros if no table was ever loaded.
            if (File.Exists(filename))
            {
                // Passing the instance arrays by ref makes LoadHighScores fill this object's own
                // table.
                LoadHighScores(ref HSUser, ref HSScore, ref HSWord, ref HSWordScore, skill);
            }


            //Go through table to find score position
            for (int i = 0; i < 10; i++)
            {
                // The table is kept in descending order, so the first slot whose score is lower
                // than or equal to GameScore is the new rank; a tie places the new entry above the
                // older equal one.
                if (GameScore >= HSScore[i])
                {
                    // Shifts entries i..8 down one slot, dropping the old tenth entry. For
                    // example, with scores 500, 400, 300 and GameScore 400, i is 1, the old 400
                    // moves to slot 2 and the new entry takes slot 1.
                    for (int j = 9; j > i; j--)
                    {
                        HSUser[j] = HSUser[j - 1];
                        HSScore[j] = HSScore[j - 1];
                        HSWord[j] = HSWord[j - 1];
                        HSWordScore[j] = HSWordScore[j - 1];
                    }
                    HSUser[i] = Username;
                    HSScore[i] = GameScore;
                    HSWord[i] = BestWord;
                    HSWordScore[i] = BestWordScore;
                    break;
                }
            }

            // The file is rewritten even when GameScore ranked below all ten entries and nothing
            // changed.
            using (StreamWriter sw = new StreamWriter(filename))
            {
                for (int i = 0; i < 10; i++)
                {
                    sw.Write(security.encrypt(HSUser[i]));
                    sw.Write(security.encrypt(HSScore[i].ToString()));
                    sw.Write(security.encrypt(HSWord[i] ));
                    sw.Write(security.encrypt(HSWordScore[i].ToString()));
                }
            }

            if (Debug.Enabled) Debug.Update("FileOperations", "SaveHighScores", Username + "," + GameScore.ToString() + "," + BestWord + ",," + BestWordScore.ToString() + "," + skill.ToString());
        }
        /// <summary>
        /// Reloads the table for the current Skill and returns the tenth, lowest, score, for
        /// example the score a new result has to reach to enter the table.
        /// </summary>
        public int BottomScore
        {
            get
            {
                LoadHighScores(ref HSUser, ref HSScore, ref HSWord, ref HSWordScore, Skill);
                if (Debug.Enabled) Debug.Update("FileOperations", "BottomScore_get", HSScore[9].ToString(), true);
                return HSScore[9];
            }
        }
        /// <summary>
        /// Reloads the table for the current Skill and returns slot 0, the highest score.
        /// </summary>
        public int TopScore
        {
            get
            {
                LoadHighScores(ref HSUser, ref HSScore, ref HSWord, ref HSWordScore, Skill);
                if (Debug.Enabled) Debug.Update("FileOperations", "TopScore_get", HSScore[0].ToString(), true);
                return HSScore[0];
            }
        }

        /// <summary>
        /// Writes hs&lt;skill&gt;.dat with ten identical records named "AAA", each holding the
        /// skill's preset score as both game score and word score, and the preset word.
        /// </summary>
        private void CreateGenericScores(int skill)
        {
            if (Debug.Enabled) Debug.Update("FileOperations", "CreateGenericScores", skill.ToString());
            String lastword = "";
            Int32 lastscore = 0;

            // Only skills 0 to 3 have presets; any other skill keeps an empty word and a score of
            // 0.
            switch (skill)
            {
                case 0:
                    lastword = "SMILE";
                    lastscore = 105;
                    break;
                case 1:
                    lastword = "SMILE";
                    lastscore = 158;
                    break;
                case 2:
                    lastword = "SMILE";
                    lastscore = 210;
                    break;
                case 3:
                    lastword = "JESTER";
                    lastscore = 585;
                    break;
            }

            //To get rid of the need to load old highscore files at installation, let's create a list of 
            //fake records that cannot be beaten.
            String filename = Path.Combine(general.SavePath, "hs" + skill.ToString() + ".dat");

            // StreamWriter overwrites any existing file at this path, so calling this replaces a
            // real table.
            using (StreamWriter sw = new StreamWriter(filename))
            {
                for (int i = 0; i < 10; i++)
                {
                    sw.Write(security.encrypt("AAA"));
                    sw.Write(security.encrypt(lastscore.ToString()));
                    sw.Write(security.encrypt(lastword));
                    sw.Write(security.encrypt(lastscore.ToString()));
                }
            }

            if (Debug.Enabled) Debug.Update("FileOperations", "CreateGenericScores", skill.ToString());
        }
        /// <summary>
        /// The in-memory score table, four parallel arrays of ten where index 0 is the best entry;
        /// SaveHighScores and the score properties share it.
        /// </summary>
        private String[] HSUser = new String[10];
        private String[] HSWord = new String[10];
        private Int32[] HSScore = new Int32[10];
        private Int32[] HSWordScore = new Int32[10];
        /// <summary>
        /// Starts at -1 until Difficulty is read or set, and is the skill number BottomScore and
        /// TopScore pass to LoadHighScores.
        /// </summary>
        private int Skill = -1;
        /// <summary>
        /// A single General instance shared by all FileOperations objects, used for ResourcePath
        /// and SavePath.
        /// </summary>
        private static General general = new General();
        /// <summary>
        /// Reads all forty fields of hs&lt;skill&gt;.dat into the given arrays, four per record in
        /// the order user, score, word, word score, creating the generic file first when none
        /// exists.
        /// </summary>
        public void LoadHighScores(ref String[] HSUser, ref Int32[] HSScore, ref String[] HSWord, ref Int32[] HSWordScore, int skill)
        {
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadHighScores");
            String getFileContent;
            Int32 getStartIndex = -1;
            Int32 getLength = 0;

            //Prevent two attempts to access the file at once
            //This is necessary because this is called from the form constructor as well as the form Paint event
            do
            {
                // The do-while pumps window messages at least once and keeps pumping while another
                // call on this instance still holds LoadingScore.
                Application.DoEvents();
            } while (LoadingScore == true);
            // The flag is set before the try, so the finally always clears it, even when reading
            // or parsing throws.
            LoadingScore = true;
            try
            {
                //If there is no file, create a fake highest score file
                String filename = Path.Combine(general.SavePath, "hs" + skill.ToString() + ".dat");

                // CreateGenericScores writes the file synchronously, so the reader below always
                // has a ten-record file to open.
                if (!File.Exists(filename))
                {
                    CreateGenericScores(skill);
                }

                using (StreamReader sr = new StreamReader(filename))
                {
                    //Get the entire file contents
                    getFileContent = sr.ReadToEnd();
                    // Ten records of four fields each means forty char-255 delimiters are
                    // consumed, matching what SaveHighScores and CreateGenericScores write.
                    for (int i = 0; i < 10; i++)
                    {
                        getLength = getStartIndex + 1;
                        getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                        HSUser[i] = security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength));
                        getLength = getStartIndex + 1;
                        getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                        HSScore[i] = Convert.ToInt32(security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength)));
                        getLength = getStartIndex + 1;
                        getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                        HSWord[i] = security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength));
                        getLength = getStartIndex + 1;
                        getStartIndex = getFileContent.IndexOf(Convert.ToChar(255), getLength);
                        HSWordScore[i] = Convert.ToInt32(security.decrypt(getFileContent.Substring(getLength, getStartIndex - getLength)));
                    }
                }
            }
            finally
            {
                // Clearing the flag here lets any waiting caller's DoEvents loop exit.
                LoadingScore = false;
            }
            if (Debug.Enabled) Debug.Update("FileOperations", "LoadHighScores");
        }

        /// <summary>
        /// Shared encrypt, decrypt and key-validation helper used by every settings, registration
        /// and score read and write.
        /// </summary>
        private static Security security = new Security();

        /// <summary>
        /// Key string for the music-file cipher; its UTF-16 bytes become both key and IV in
        /// EncryptFile, DecryptFile and DecryptFileToByteArray.
        /// </summary>
        private String encryptkey = "CHANGEME";
    }
}
