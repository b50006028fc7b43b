namespace ExMixedFolders.EWS_Proxy {

#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.33440")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/exchange/services/2006/types")]
public partial class ExtendedAttributeType {
    
    private string nameField;

    private string valueField;
    
    public string Name {
        [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                )]
        get {
            return nameField;
        }
        [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                )]
        set {
            nameField = value;
        }
    }
    
    public string Value {
        [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                )]
        get {
            return valueField;
        }
        [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                )]
        set {
            valueField = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
    public ExtendedAttributeType() {
        InitializeRuntime();
    }
    [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
    internal static bool ReturnsTrue() => true;
    [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
    internal static bool ReturnsFalse() => false;
    [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining
        )]
    internal static void InitializeRuntime() {
        HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
    }
}
}
