/*
 * The row data of a firmware list view: the firmware id item and its tooltip (the note).
 */
namespace ControlLibs
{
    public class lvFWIDItem
    {
        public class FWIDItem
        {
            public string FWID { get; set; }
            public string Model { get; set; }
            public string SWVer { get; set; }
            public string SCID { get; set; }
            public string Person { get; set; }
            public string UploadDate { get; set; }
            public string NoteKey { get; set; }
        }

        public FWIDItem item { get; } = new FWIDItem( );

        public string tooltip { get; set; }
    }
}
