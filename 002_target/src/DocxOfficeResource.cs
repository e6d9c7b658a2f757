    /// <summary>
    /// Holds two public static strings: the main-document relationship type and the
    /// WordprocessingML main namespace.
    /// </summary>
    class DocxOfficeResource
    {
        public static string DocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        public static string WordmlNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    }
