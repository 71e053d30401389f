namespace Velvario.MPPPCL { internal static class AssemblyMarker { } }
