// Stand-in for namespaces of plug-ins that the game imports but does not use (PlayMaker, Master Audio, touch, sprite-number, loader and virtual-button packages): each needs one type to exist for `using` to compile.
namespace HutongGames.PlayMaker { internal static class NamespaceAnchor { } }
namespace DarkTonic.MasterAudio { internal static class NamespaceAnchor { } }
namespace TeltaLor { internal static class NamespaceAnchor { } }
namespace GarteTor.TouchUtils { internal static class NamespaceAnchor { } }
namespace ZenmeNix.SpriteNumbers { internal static class NamespaceAnchor { } }
namespace ZenmeNix.Loaders { internal static class NamespaceAnchor { } }
namespace ZenmeNix.VirtualButtonAnalog { internal static class NamespaceAnchor { } }
