/*
 * Loads AutoLISP source, given as text or as raw bytes, and queues it for evaluation in the active
 * drawing. Raw bytes go through ConvertToUtf8WithBom, which picks UTF-8 when IsUtf8WithoutBom
 * accepts every byte sequence and the system default encoding otherwise, and yields plain decoded
 * text. Run then normalizes line ends, wraps the script so each top-level form is passed to eval,
 * and hands it to SendStringToExecute. FindFile resolves a file name first as given and then
 * against the ACAD support path.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;

namespace RalvoNor.Commands
{
    class AthExecuteCmd : CPL.ICommand
    {
        internal const string Name = "ATH_EXECUTE";

        /// <summary>
        /// The result equals the text decoded with the guessed encoding, minus any leading U+FEFF;
        /// the BOM round trip leaves the characters unchanged. A leading EF BB BF in the input
        /// passes the UTF-8 check as a three-byte sequence, so its U+FEFF is removed by the final
        /// trim as well. An empty array passes the check and yields an empty string.
        /// </summary>
        internal static string ConvertToUtf8WithBom(byte[] inputBytes)
        {
            var encoding = GuessEncoding(inputBytes);

            var text = encoding.GetString(inputBytes);

            byte[] utf8Bytes = System.Text.Encoding.UTF8.GetBytes(text);

            byte[] bomBytes = new byte[utf8Bytes.Length + 3];
            bomBytes[0] = 0xEF;
            bomBytes[1] = 0xBB;
            bomBytes[2] = 0xBF;

            Array.Copy(utf8Bytes, 0, bomBytes, 3, utf8Bytes.Length);

            // UTF-8 GetString keeps a BOM as U+FEFF, so it is trimmed from the decoded text.
            return System.Text.Encoding.UTF8.GetString(bomBytes).TrimStart('\uFEFF');
        }


        /// <summary>
        /// Example: bytes C3 A4 form one valid two-byte sequence, so UTF-8 is chosen; a lead byte
        /// E4 followed by a space fails the three-byte test and falls back to Encoding.Default.
        /// </summary>
        private static System.Text.Encoding GuessEncoding(byte[] bytes)
        {
            if (IsUtf8WithoutBom(bytes))
            {
                return new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false);
            }

            // Default to system encoding
            return System.Text.Encoding.Default;
        }

        /// <summary>
        /// Checks one- to four-byte sequences up to the last byte; a sequence cut off at the end
        /// makes the result false.
        /// </summary>
        private static bool IsUtf8WithoutBom(byte[] bytes)
        {
            // i always points at the lead byte of the next sequence; each branch tests the lead
            // byte's high bits, then checks that enough bytes follow and that each has the
            // 10xxxxxx continuation pattern.
            int i = 0;
            while (i < bytes.Length)
            {
                if ((bytes[i] & 0x80) == 0)
                {
                    // Single-byte character, assume UTF-8
                    i++;
                }
                else if ((bytes[i] & 0xE0) == 0xC0)
                {
                    // Double-byte character, assume UTF-8
                    if (i + 1 < bytes.Length && (bytes[i + 1] & 0xC0) == 0x80)
                    {
                        i += 2;
                    }
                    else
                    {
                        // Not UTF-8
                        return false;
                    }
                }
                else if ((bytes[i] & 0xF0) == 0xE0)
                {
                    // Three-byte character, assume UTF-8
                    if (i + 2 < bytes.Length && (bytes[i + 1] & 0xC0) == 0x80 && (bytes[i + 2] & 0xC0) == 0x80)
                    {
                        i += 3;
                    }
                    else
                    {
                        // Not UTF-8
                        return false;
                    }
                }
                else if ((bytes[i] & 0xF8) == 0xF0)
                {
                    // Four-byte character, assume UTF-8
                    if (i + 3 < bytes.Length && (bytes[i + 1] & 0xC0) == 0x80 && (bytes[i + 2] & 0xC0) == 0x80 && (bytes[i + 3] & 0xC0) == 0x80)
                    {
                        i += 4;
                    }
                    else
                    {
                        // Not UTF-8
                        return false;
                    }
                }
                else
                {
                    // Not UTF-8
                    return false;
                }
            }

            // Also reached for an empty array, so empty input counts as UTF-8.
            return true;
        }


        /// <summary>
        /// LispText is cleared at the end of every Run, while LispBytes is left as set, so a later
        /// Run decodes the same bytes again.
        /// </summary>
        internal string LispText { get; set; }
        internal byte[] LispBytes { get; set; }

        /// <summary>
        /// True only while Run is executing; Active reports it.
        /// </summary>
        private bool _Active;

        internal AthExecuteCmd()
        {
        }

        /// <summary>
        /// A name that exists as given is returned unchanged; otherwise each ';'-separated entry of
        /// the ACAD environment variable is searched in order, top directory only, and the first
        /// match wins. The name is a Directory.GetFiles search pattern, so '*' and '?' act as
        /// wildcards. Returns null when nothing matches.
        /// </summary>
        public static string FindFile(string lispFileName)
        {
            if (System.IO.File.Exists(lispFileName))
                return lispFileName;

            string[] paths = HostApplicationServices.Current.GetEnvironmentVariable("ACAD").Split(Convert.ToChar(";"));

            // An unreadable or invalid path is skipped; the search goes on with the next entry.
            foreach (var path in paths)
            {
                try
                {
                    var files = System.IO.Directory.GetFiles(path, lispFileName, System.IO.SearchOption.TopDirectoryOnly);
                    if (files.Length > 0)
                    {
                        return files[0];
                    }
                }
                catch
                { }
            }
            return null;
        }

        #region ICommand Members

        public bool Active()
        {
            return _Active;
        }

        public int Run(string helpTopic = null)
        {
            _Active = true;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Supplied bytes replace any preset LispText; if they decode to nothing, the user
                // is prompted for a line of text, and a cancelled prompt leaves LispText empty.
                if (LispBytes != null)
                {
                    LispText = ConvertToUtf8WithBom(LispBytes);

                    if (string.IsNullOrEmpty(LispText))
                    {
                        PromptStringOptions pStrOpts = new PromptStringOptions("");
                        PromptResult pStrRes = doc.Editor.GetString(pStrOpts);
                        if (pStrRes.Status == PromptStatus.OK)
                            LispText = pStrRes.StringResult;
                    }
                }

                // Example: "(setq a 1)\r\n(princ a)" becomes "(mapcar 'eval '((setq a 1)\n(princ
                // a)))" plus a newline, so the quoted list holds both forms and mapcar evaluates
                // them in order.
                string script = LispText?.Replace("\r\n", "\n");
                if (!string.IsNullOrEmpty(script))
                {
                    //We don't want to call wsload within our command execution -> use sendstringtoexecute
                    doc.SendStringToExecute("(mapcar 'eval \'(" + script + "))\n",
                    true/*Active doc*/,
                    false,
                    true/*Echo*/);
                }
            }
            // The command returns 0 whether or not anything was queued; the queued expression is
            // not run inline by this method.
            LispText = "";
            _Active = false;
            return 0;
        }

        #endregion ICommand Members
    }
}
