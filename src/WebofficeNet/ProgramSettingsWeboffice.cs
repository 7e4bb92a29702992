/*
 * Sets the platform's global labeling and program options: service and product names, contact
 * details, logo paths and run mode. Program.StartOzeki10 calls Init before the platform takeovers
 * and profile creation, so these values are already set when the platform starts.
 */
using Ozeki;

namespace WebofficeNet
{
    public static class ProgramSettingsWeboffice
    {
        public static void Init()
        {
            Ozeki.ProgramSettings.Protection = true;
            Ozeki.ProgramSettings.Obfuscator = "SmartAssembly";
            Ozeki.Labeling.ServiceName = "SelmeLia.Net";
            Ozeki.Labeling.ProductName = "SelmeLia.Net";
            Ozeki.Labeling.ProductDomain = "weboffice.example";
            Ozeki.Labeling.ProductEmail = "info@weboffice.example";
            Ozeki.Labeling.ProductWebsite = "www.weboffice.example";
            Ozeki.Labeling.ProductLogo = "Resources\\WebIcons\\homeicon.png";
            Ozeki.Labeling.OzekiLogo = "Resources\\WebIcons\\ozekilogo.ico";
            Ozeki.ProgramInit.Instance.Mode = OzRunMode.RunFROMCODE; 
            Ozeki.Labeling.CompanyName = "Example Software Ltd.";
        }
        
    }
}
