namespace ClipShow {
    using System;
    
    
    /// &lt;summary&gt;
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// &lt;/summary&gt;
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// &lt;summary&gt;
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// &lt;/summary&gt;
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ClipShow.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// &lt;summary&gt;
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// &lt;/summary&gt;
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] Button {
            get {
                object obj = ResourceManager.GetObject("Button", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap ButtonFocus {
            get {
                object obj = ResourceManager.GetObject("ButtonFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap ButtonNonFocus {
            get {
                object obj = ResourceManager.GetObject("ButtonNonFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] ChannelTextBox {
            get {
                object obj = ResourceManager.GetObject("ChannelTextBox", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] CheckBox {
            get {
                object obj = ResourceManager.GetObject("CheckBox", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap CheckBoxChecked {
            get {
                object obj = ResourceManager.GetObject("CheckBoxChecked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap CheckBoxFocus {
            get {
                object obj = ResourceManager.GetObject("CheckBoxFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap CheckBoxNonFocus {
            get {
                object obj = ResourceManager.GetObject("CheckBoxNonFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap clipShow_config {
            get {
                object obj = ResourceManager.GetObject("clipShow_config", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap clipShow_glyph {
            get {
                object obj = ResourceManager.GetObject("clipShow_glyph", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap Container {
            get {
                object obj = ResourceManager.GetObject("Container", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] Controls {
            get {
                object obj = ResourceManager.GetObject("Controls", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] CoreControls {
            get {
                object obj = ResourceManager.GetObject("CoreControls", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] EditBox {
            get {
                object obj = ResourceManager.GetObject("EditBox", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap EditBoxFocus {
            get {
                object obj = ResourceManager.GetObject("EditBoxFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Bitmap 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Bitmap EditBoxNonFocus {
            get {
                object obj = ResourceManager.GetObject("EditBoxNonFocus", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] EditBoxWithKeyboard {
            get {
                object obj = ResourceManager.GetObject("EditBoxWithKeyboard", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] FilterPanels {
            get {
                object obj = ResourceManager.GetObject("FilterPanels", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] MediaBrowse {
            get {
                object obj = ResourceManager.GetObject("MediaBrowse", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] MediaPlay {
            get {
                object obj = ResourceManager.GetObject("MediaPlay", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] PlaylistBuild {
            get {
                object obj = ResourceManager.GetObject("PlaylistBuild", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] Settings {
            get {
                object obj = ResourceManager.GetObject("Settings", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Drawing.Icon 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static System.Drawing.Icon shell32_dll_Ico930_ico_Ico1 {
            get {
                object obj = ResourceManager.GetObject("shell32_dll_Ico930_ico_Ico1", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] StartUp {
            get {
                object obj = ResourceManager.GetObject("StartUp", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// &lt;summary&gt;
        ///   查找 System.Byte[] 类型的本地化资源。
        /// &lt;/summary&gt;
        internal static byte[] Styles {
            get {
                object obj = ResourceManager.GetObject("Styles", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
