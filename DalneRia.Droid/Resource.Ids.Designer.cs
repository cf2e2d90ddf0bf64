#pragma warning disable 1591

namespace DalneRia.Droid {
    
    
    public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0000
            public const int fluenttabs = 2131492864;
            
            // aapt resource value: 0x7f0c0001
            public const int fluenttoolbar = 2131492865;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Xml {
            
            // aapt resource value: 0x7f110000
            public const int image_share_filepaths = 2131820544;
            
            // aapt resource value: 0x7f110001
            public const int standalone_badge = 2131820545;
            
            // aapt resource value: 0x7f110002
            public const int standalone_badge_gravity_bottom_end = 2131820546;
            
            // aapt resource value: 0x7f110003
            public const int standalone_badge_gravity_bottom_start = 2131820547;
            
            // aapt resource value: 0x7f110004
            public const int standalone_badge_gravity_top_start = 2131820548;
            
            // aapt resource value: 0x7f110005
            public const int standalone_badge_offset = 2131820549;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
