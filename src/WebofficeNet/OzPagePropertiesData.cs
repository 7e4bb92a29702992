/*
 * Plain data holder for page settings: view and modify group lists, their default lists, all known
 * groups, and three on/off flags. Lists start out empty rather than null.
 */
using System.Collections.Generic;

namespace WebofficeNet
{
    public class OzPagePropertiesData
    {
        public List<string> CanViewGroups = new List<string>();
        public List<string> CanModifyGroups = new List<string>();
        public List<string> DefaultCanViewGroups = new List<string>();
        public List<string> DefaultCanModifyGroups = new List<string>();
        public List<string> AllGroups = new List<string>();
        public bool ShowSiteMap;
        public bool OfflineDocumentation;
        public bool ChapterHeading;
    }
}
