namespace WebofficeNet
{
    /// <summary>
    /// The program's parts, reached through Program.ceo. Made before Main runs, so it makes no
    /// control here; Start (from the main form's Load) makes the windows and reads the editor id.
    /// </summary>
    public class ozCEO
    {
        public OzWebofficeTransport Transport;
        public OzEventDispatcher EventDispatcher = new OzEventDispatcher();
        public OzEditor Editor = new OzEditor();
        public OzConfig Config = new OzConfig();
        public FormDebug FormDebug;
        public TreeViewContextControl TreeViewContextControl;
        public EditorContextControl EditorContextControl;
        public string Version = "7.5";
        public string EditorID;
        public ServerVersion ServerVersion;
        public AttachmentsInfo CurrentAttachmentsInfo;

        public OzFormMain FormMain
        {
            get { return OzFormMain.Instance; }
        }

        public void Start()
        {
            if (Transport == null)
                Transport = new ozTransportV5_0();
            FormDebug = new FormDebug();
            TreeViewContextControl = new TreeViewContextControl();
            EditorContextControl = new EditorContextControl();
            EditorID = Config.ReadEditorId();
        }
    }
}
