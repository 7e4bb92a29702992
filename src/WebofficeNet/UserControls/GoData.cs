namespace WebofficeNet.UserControls
{
   
    /// <summary>
    /// Event arguments carrying a node ID, region name and vertical scroll.
    /// </summary>
    public class GoData : System.EventArgs
    {
        public int NodeID;
        public string regionName;
        public int vScroll;
    }
}
