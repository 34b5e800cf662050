/*
 * Describes one upload: the accepted extensions, root and target paths, a unique id, display text,
 * the user's file name and the name it is saved under.
 */
namespace DraroTro.BO
{
    public class FileUploder
    {
        public string AcceptedExtensions { get; set; }
        public string RootUploadPath { get; set; }
        public string UniqueId { get; set; }
        public string fileDispTxt { get; set; }
        public string fileNameSuffix { get; set; }
        public string savedFileName { get; set; }
        public string uploadPath { get; set; }
        public string userFileName { get; set; }
    }
}
