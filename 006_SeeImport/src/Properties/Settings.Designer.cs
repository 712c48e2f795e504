namespace SeeImport.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3" +
            ".org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>" +
            "Length=Længde</string>\r\n  <string>Height=Højde</string>\r\n  <string>Width=Bredde<" +
            "/string>\r\n  <string>FixationHeight=Monteringshøjde</string>\r\n  <string>MaterialC" +
            "olor=Farve</string>\r\n  <string>MaterialSurface=Overflade</string>\r\n  <string>Plac" +
            "ement=Placering</string>\r\n  <string>ChannelType=Kanaltype</string>\r\n  <string>Densi" +
            "ty=Tæthed</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection IncludeProperties {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["IncludeProperties"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3" +
            ".org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>" +
            "05=dåse</string>\r\n  <string>10=rille</string>\r\n  <string>11=rør</string>\r\n  <str" +
            "ing>12=jord</string>\r\n  <string>20=støbeforskalling</string>\r\n  <string>21=gips</s" +
            "tring>\r\n  <string>22=loftforskalling</string>\r\n  <string>30=træ</string>\r\n  <stri" +
            "ng>40=kunststof</string>\r\n  <string>50=let beton</string>\r\n  <string>60=tegl</stri" +
            "ng>\r\n  <string>64=mursten</string>\r\n  <string>70=jern</string>\r\n  <string>75=let me" +
            "tal</string>\r\n  <string>80=beton</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection MountingCodes {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["MountingCodes"]));
            }
        }
    }
}
