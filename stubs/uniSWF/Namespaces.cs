// Stand-in for uniSWF's namespaces that src imports but takes no members from; a referenced library only shows a namespace that holds a type, hence one marker class each.
namespace pumpkin.utils { public static class PumpkinUtilsNamespace { } }
namespace pumpkin.tweener { public static class PumpkinTweenerNamespace { } }
namespace pumpkin.extend { public static class PumpkinExtendNamespace { } }
namespace pumpkin.display.flash { public static class PumpkinFlashNamespace { } }
