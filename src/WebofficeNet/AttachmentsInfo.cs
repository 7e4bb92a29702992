/*
 * Event data holding a base directory and a list of file names, which starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using static Ozeki.OzCommonStrings;

namespace WebofficeNet
{
    public class AttachmentsInfo : EventArgs
    {
        public string BaseDir;
        public List<string> Files = new List<string>();
    }
}
