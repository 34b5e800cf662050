/*
 * Converts HTML to a PDF with no external library. Both ConvertHtmlToPdf overloads call CreatePdf.
 * It strips the HTML to plain lines, wraps them or shrinks the font to fit, and splits the lines
 * into pages. It then writes each PDF object by hand, recording its byte offset for the
 * cross-reference table. With a password, one file key is derived from the password, the /O entry,
 * the permissions and a fresh file ID, and every content stream is RC4-encrypted with a key made
 * from it per object. No state is kept between calls apart from read-only constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using SylaTec;

namespace AlreRex.Models
{
    /// <summary>
    /// How the page of a document is fitted: the whole text scaled to the page's width, and (with
    /// FitPageHeight) to one page.
    /// </summary>
    public class PDFSetting
    {
        /// <summary>
        /// FitPageHeight only ever shrinks the font, because CreatePdf takes the minimum with the
        /// current size.
        /// </summary>
        public bool FitPageHeight { get; set; }
        /// <summary>
        /// When this is set, lines are not wrapped; instead the font shrinks until the longest line
        /// fits the width.
        /// </summary>
        public bool FitPageWidth { get; set; }
    }

    /// <summary>
    /// Turns the HTML of a filled template (payslip, CTC, final settlement, tax projection, Form
    /// 12BAA) into a PDF: the text of the page, line by line (tables row by row), in Courier on A4
    /// pages, protected by the password when one is given (PDF standard security, 40-bit RC4).
    /// Images and styles of the template are not drawn; templateUrl (where the template's relative
    /// addresses would be resolved) is not read for that reason.
    /// </summary>
    public static class PDFCreator
    {
        const string MYNAMESPACE = "AlreRex.Models.PDFCreator";
        /// <summary>
        /// Units are PDF points: A4 is 595 by 842, with a 36-point margin. CharWidth times the font
        /// size is the width of one Courier character, and Leading times the size is the line
        /// spacing.
        /// </summary>
        const double PageWidth = 595, PageHeight = 842, Margin = 36, FontSize = 9, CharWidth = 0.6, Leading = 1.2;

        /// <summary>
        /// The PDF as a download named pdfName.pdf.
        /// </summary>
        public static ActionResult ConvertHtmlToPdf(Controller controller, string html, string templateUrl, string pdfName, string password, PDFSetting setting = null)
        {
            // The whole PDF is built in memory before being returned as the response body.
            return new FileContentResult(CreatePdf(html, password, setting), "application/pdf") { FileDownloadName = string.Format("{0}.pdf", pdfName) };
        }

        /// <summary>
        /// Writes folder/pdfName.pdf (the folder is made when missing); false when it could not be
        /// written. extraText is passed empty by every caller and not used.
        /// </summary>
        public static bool ConvertHtmlToPdf(Controller controller, string html, string templateUrl, string pdfName, string folder, string password, string extraText = "", PDFSetting setting = null)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists, so no separate
                // check is needed.
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, string.Format("{0}.pdf", pdfName)), CreatePdf(html, password, setting));
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, whether from the folder, the write or CreatePdf itself, is logged
                // and reported as false rather than thrown.
                ExceptionHandler.ExceptionLog(string.Format("Cannot write {0}.pdf.", pdfName), ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.ApplicationException);
                return false;
            }
        }

        #region Text of the page

        /// <summary>
        /// The lines of text the HTML shows: block ends and line breaks start a new line, table
        /// cells are set apart by two spaces.
        /// </summary>
        static List<string> HtmlToLines(string html)
        {
            // Head, style and script elements are dropped together with their content. The
            // backreference makes each match end at its own closing tag.
            string text = Regex.Replace(html ?? string.Empty, @"<(head|style|script)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<!--.*?-->", " ", RegexOptions.Singleline);
            // Whitespace, including source newlines, collapses to one space first, so only the
            // tags below create line breaks.
            text = Regex.Replace(text, @"\s+", " ");
            // Opening and closing block tags both break the line, which can leave empty lines that
            // the loop below thins out.
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|li|table|h[1-6])\s*>|<(p|div|tr|table|h[1-6])\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            // A closing cell tag becomes two spaces, so <td>A</td><td>B</td> gives "A  B" after
            // trimming.
            text = Regex.Replace(text, @"</(td|th)\s*>", "  ", RegexOptions.IgnoreCase);
            // The remaining tags are removed only after the breaks are placed; entities are then
            // decoded and non-breaking spaces become plain spaces.
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text).Replace('\u00A0', ' ');

            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.Trim();
                // An empty line is kept only after a non-empty one, so runs of blank lines shrink
                // to one and none leads the text.
                if (trimmed.Length > 0 || (lines.Count > 0 && lines[lines.Count - 1].Length > 0))
                {
                    lines.Add(trimmed);
                }
            }
            // Trailing blank lines are dropped, so empty or null HTML gives an empty list.
            while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
            {
                lines.RemoveAt(lines.Count - 1);
            }
            return lines;
        }

        static List<string> Wrap(List<string> lines, int width)
        {
            List<string> result = new List<string>();
            foreach (string line in lines)
            {
                string rest = line;
                while (rest.Length > width)
                {
                    // LastIndexOf searches backward from index width, so each piece stays within
                    // width characters. With width 10, "alpha beta gamma" cuts at index 10, giving
                    // "alpha beta" and then "gamma".
                    int cut = rest.LastIndexOf(' ', width);
                    // When there is no space, or only one at the start, the line is cut hard at
                    // width, which also keeps the loop from repeating forever.
                    if (cut <= 0) cut = width;
                    result.Add(rest.Substring(0, cut).TrimEnd());
                    rest = rest.Substring(cut).TrimStart();
                }
                result.Add(rest);
            }
            return result;
        }

        #endregion

        #region PDF file

        static byte[] CreatePdf(string html, string password, PDFSetting setting)
        {
            List<string> lines = HtmlToLines(html);
            double usableWidth = PageWidth - 2 * Margin, usableHeight = PageHeight - 2 * Margin;
            double size = FontSize;
            // Starting at 1 keeps an empty document from dividing by zero below.
            int longest = 1;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);

            if (setting != null && setting.FitPageWidth)
            {
                // For example, a longest line of 120 characters gives 523 / (0.6 × 120) ≈ 7.26 pt,
                // which is below the default 9.
                size = Math.Min(size, usableWidth / (CharWidth * longest));
            }
            else
            {
                // At 9 pt, the wrap width is 523 / 5.4 ≈ 96 characters.
                lines = Wrap(lines, (int)(usableWidth / (CharWidth * size)));
            }
            if (setting != null && setting.FitPageHeight && lines.Count > 0)
            {
                // For example, 200 lines give 770 / (1.2 × 200) ≈ 3.21 pt. When both settings are
                // on, the smaller size wins.
                size = Math.Min(size, usableHeight / (Leading * lines.Count));
            }
            // At 9 pt this is 770 / 10.8 ≈ 71 lines. The minimum of 1 keeps the paging loop moving
            // forward.
            int linesPerPage = Math.Max(1, (int)(usableHeight / (Leading * size)));

            List<List<string>> pages = new List<List<string>>();
            for (int i = 0; i < lines.Count; i += linesPerPage)
            {
                pages.Add(lines.GetRange(i, Math.Min(linesPerPage, lines.Count - i)));
            }
            // An empty document still gets one blank page.
            if (pages.Count == 0) pages.Add(new List<string>());

            // objects: 1 catalog, 2 pages, 3 font, then a page and its content for each page, and
            // the encryption dictionary last when there is a password
            int pageCount = pages.Count;
            // Each page and its content take two objects from 4 on, so 3 pages use objects 4 to 9
            // and the encryption dictionary becomes 10. A value of 0 means no encryption.
            int encryptObj = string.IsNullOrEmpty(password) ? 0 : 4 + 2 * pageCount;
            // The file ID goes into the key derivation and into the trailer's /ID, so both places
            // use this one value.
            byte[] fileId = Guid.NewGuid().ToByteArray();
            byte[] key = null, ownerEntry = null, userEntry = null;
            // The permission flags are hashed into the key and written as /P, so the two must
            // agree.
            const int permissions = -4;
            if (encryptObj > 0)
            {
                // The /O entry is the padded password RC4-encrypted with the first 5 bytes of its
                // MD5; the keyLength of 5 holds the key to 40 bits. The same password serves as
                // both owner and user password.
                ownerEntry = Rc4(Md5(Pad(password)), 5, Pad(password));
                List<byte> keyInput = new List<byte>(Pad(password));
                keyInput.AddRange(ownerEntry);
                keyInput.AddRange(BitConverter.GetBytes(permissions));
                keyInput.AddRange(fileId);
                key = new byte[5];
                // The file key is the first 5 bytes of the MD5 over the padded password, /O, the
                // permission bytes as BitConverter gives them, and the file ID.
                Array.Copy(Md5(keyInput.ToArray()), key, 5);
                // The /U entry is the pad bytes encrypted with the file key, which a reader
                // recomputes to check a password.
                userEntry = Rc4(key, 5, PadBytes);
            }

            MemoryStream pdf = new MemoryStream();
            List<long> offsets = new List<long>();
            // Every string goes through Latin1, so one char is one byte and the offsets and
            // lengths count bytes.
            Action<string> write = s => { byte[] b = Latin1(s); pdf.Write(b, 0, b.Length); };
            // The offset is recorded before each object is written. Objects must be written in
            // numeric order because the xref lists offsets by position.
            Action<int, string> writeObj = (n, body) => { offsets.Add(pdf.Position); write(string.Format("{0} 0 obj\n{1}\nendobj\n", n, body)); };

            // The second line is a comment of bytes above 127, which marks the file as binary.
            write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            writeObj(1, "<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            // Page objects are the even numbers from 4, matching the object numbers used in the
            // loop below.
            for (int i = 0; i < pageCount; i++) kids.AppendFormat("{0} 0 R ", 4 + 2 * i);
            writeObj(2, string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids.ToString().TrimEnd(), pageCount));
            writeObj(3, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pageCount; i++)
            {
                int pageObj = 4 + 2 * i, contentObj = pageObj + 1;
                // The invariant culture keeps periods as decimal points whatever the server's
                // culture is.
                writeObj(pageObj, string.Format(Inv, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>", PageWidth, PageHeight, contentObj));

                StringBuilder content = new StringBuilder();
                // Text starts one font size below the top margin, and TL makes each T* move down
                // by size × 1.2.
                content.AppendFormat(Inv, "BT\n/F1 {0:0.###} Tf\n{1:0.###} TL\n{2} {3:0.###} Td\n", size, size * Leading, Margin, PageHeight - Margin - size);
                foreach (string line in pages[i])
                {
                    // Backslashes are escaped before parentheses, so the escape backslashes added
                    // afterwards are not doubled.
                    content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                }
                content.Append("ET\n");
                byte[] stream = Latin1(content.ToString());
                // Each stream has its own key: the MD5 of the file key and the object number, of
                // which 10 bytes (5 + 5, capped at 16) are used.
                if (key != null) stream = Rc4(ObjectKey(key, contentObj), Math.Min(key.Length + 5, 16), stream);

                // The content object is written without writeObj because its stream is binary.
                // /Length is the byte count after encryption.
                offsets.Add(pdf.Position);
                write(string.Format("{0} 0 obj\n<< /Length {1} >>\nstream\n", contentObj, stream.Length));
                pdf.Write(stream, 0, stream.Length);
                write("\nendstream\nendobj\n");
            }
            if (encryptObj > 0)
            {
                // /V 1 with /R 2 is the 40-bit RC4 scheme. This object is written last, so its
                // offset fills the last xref slot.
                writeObj(encryptObj, string.Format("<< /Filter /Standard /V 1 /R 2 /O <{0}> /U <{1}> /P {2} >>", Hex(ownerEntry), Hex(userEntry), permissions));
            }

            long xref = pdf.Position;
            StringBuilder trailer = new StringBuilder();
            // Entry 0 is the fixed free-list head. /Size counts it plus every object written, so 3
            // pages with a password give 11.
            trailer.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", offsets.Count + 1);
            // Each entry is a 10-digit offset in the fixed 20-byte layout, which is why a space
            // comes before the newline.
            foreach (long offset in offsets) trailer.AppendFormat("{0:0000000000} 00000 n \n", offset);
            // startxref points at the xref keyword, whose offset was taken before it was written.
            trailer.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R /ID [<{1}> <{1}>]{2} >>\nstartxref\n{3}\n%%EOF\n", offsets.Count + 1, Hex(fileId), encryptObj > 0 ? string.Format(" /Encrypt {0} 0 R", encryptObj) : string.Empty, xref);
            write(trailer.ToString());
            return pdf.ToArray();
        }

        static readonly IFormatProvider Inv = System.Globalization.CultureInfo.InvariantCulture;

        static readonly byte[] PadBytes = {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };

        /// <summary>The characters of WinAnsi that are Latin-1; any other becomes '?'.</summary>
        static byte[] Latin1(string s)
        {
            byte[] b = new byte[s.Length];
            // Each char maps to one byte, so the output is as long as the string.
            for (int i = 0; i < s.Length; i++) b[i] = s[i] <= '\u00FF' ? (byte)s[i] : (byte)'?';
            return b;
        }

        static byte[] Pad(string password)
        {
            byte[] pwd = Latin1(password);
            byte[] padded = new byte[32];
            // A password longer than 32 bytes is cut to 32; a shorter one is filled from PadBytes,
            // so a 6-byte password takes the first 26 pad bytes.
            int n = Math.Min(32, pwd.Length);
            Array.Copy(pwd, padded, n);
            Array.Copy(PadBytes, 0, padded, n, 32 - n);
            return padded;
        }

        static byte[] Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
        }

        static byte[] ObjectKey(byte[] key, int objNumber)
        {
            // The input is the file key, the low three bytes of the object number low-order first,
            // and then two zero generation bytes left from the new array.
            byte[] input = new byte[key.Length + 5];
            Array.Copy(key, input, key.Length);
            input[key.Length] = (byte)objNumber;
            input[key.Length + 1] = (byte)(objNumber >> 8);
            input[key.Length + 2] = (byte)(objNumber >> 16);
            return Md5(input);
        }

        static byte[] Rc4(byte[] key, int keyLength, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++) s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                // Only the first keyLength bytes of key are cycled, which lets a 16-byte MD5
                // digest serve as a shorter key.
                j = (j + s[i] + key[i % keyLength]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            byte[] result = new byte[data.Length];
            // The keystream XOR makes encryption and decryption the same operation.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }

        static string Hex(byte[] data)
        {
            // This gives uppercase hex with no separators, in the form PDF hex strings take
            // between < and >.
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        #endregion
    }
}
