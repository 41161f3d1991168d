// Stand-in for namespaces of Silverlight and the phone SDK that the app's files name in their usings but take
// nothing from; each holds one marker so that it exists.
namespace Microsoft.Phone { internal static class NamespaceMarker { } }
namespace Microsoft.Phone.Controls.Primitives { internal static class NamespaceMarker { } }
namespace System.Windows.Automation { internal static class NamespaceMarker { } }
namespace System.Windows.Automation.Peers { internal static class NamespaceMarker { } }
namespace System.Windows.Automation.Provider { internal static class NamespaceMarker { } }
namespace System.Windows.Documents { internal static class NamespaceMarker { } }
namespace System.Windows.Ink { internal static class NamespaceMarker { } }
namespace System.Windows.Interop { internal static class NamespaceMarker { } }
namespace System.Windows.Markup { internal static class NamespaceMarker { } }
namespace System.Windows.Media.Animation { internal static class NamespaceMarker { } }
