using PNP = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace EllaVio
{
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
   [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
   [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
   internal class EllaVioCommands {

      private static global::System.Resources.ResourceManager resourceMan;

      private static global::System.Globalization.CultureInfo resourceCulture;

      [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
      internal EllaVioCommands() {
         
      }

      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Resources.ResourceManager ResourceManager {
         get {
            if (object.ReferenceEquals(resourceMan, null)) {
               global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EllaVio.EllaVioCommands", typeof(EllaVioCommands).Assembly);
               resourceMan = temp;
            }
            return resourceMan;
         }
      }

      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Globalization.CultureInfo Culture {
         get {
            return resourceCulture;
         }
         set {
            resourceCulture = value;
         }
      }

      internal static string MyCommandLocal {
         get {
            return ResourceManager.GetString("MyCommandLocal", resourceCulture);
         }
      }

      internal static string MyLispFunctionLocal {
         get {
            return ResourceManager.GetString("MyLispFunctionLocal", resourceCulture);
         }
      }

      internal static string MyPickFirstLocal {
         get {
            return ResourceManager.GetString("MyPickFirstLocal", resourceCulture);
         }
      }

      internal static string MySessionCmdLocal {
         get {
            return ResourceManager.GetString("MySessionCmdLocal", resourceCulture);
         }
      }
   }
}
