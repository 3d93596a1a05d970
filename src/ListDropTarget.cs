/// <summary>
/// Wraps the GongSolutions default drop handler so that items can be dragged only within a single
/// list. DragOver and Drop forward to the default handler only when the drag's source collection
/// and the drop's target collection are the same non-null object, and do nothing otherwise.
/// DropHint, DragEnter and DragLeave are always forwarded. Each static helper reads one property or
/// makes one call.
/// </summary>
public class ListDropTarget : GongSolutions.Wpf.DragDrop.IDropTarget {
    /// <summary>
    /// Implemented explicitly, so it is reachable only through the IDropTarget interface, unlike
    /// the other four members.
    /// </summary>
    void GongSolutions.Wpf.DragDrop.IDropTarget.DragOver(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        GongSolutions.Wpf.DragDrop.IDragInfo dragInfo = GetDragInfo(dropInfo);
        System.Collections.IEnumerable source;
        if (dragInfo == null) {
            source = null;
        } else {
            source = GetSourceCollection(dragInfo);
        }
        // The == on two IEnumerable values compares references, so two separate collections with
        // equal contents do not match; a missing drag info stops the test at source before
        // GetDragInfo is read again.
        if (source != null && GetTargetCollection(dropInfo) != null && GetSourceCollection(GetDragInfo(dropInfo)) == GetTargetCollection(dropInfo)) {
            ForwardDragOver(GetDefaultDropHandler(), dropInfo);
        }
    }
    public void Drop(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        GongSolutions.Wpf.DragDrop.IDragInfo dragInfo = GetDragInfo(dropInfo);
        System.Collections.IEnumerable source;
        if (dragInfo == null) {
            source = null;
        } else {
            source = GetSourceCollection(dragInfo);
        }
        // Drop repeats the DragOver test, so a drop onto another list is ignored even if it
        // reaches this method.
        if (source != null && GetTargetCollection(dropInfo) != null && GetSourceCollection(GetDragInfo(dropInfo)) == GetTargetCollection(dropInfo)) {
            ForwardDrop(GetDefaultDropHandler(), dropInfo);
        }
    }
    /// <summary>
    /// Hint, enter and leave events are passed through with no collection check.
    /// </summary>
    public void DropHint(GongSolutions.Wpf.DragDrop.IDropHintInfo dropHintInfo) {
        ForwardDropHint(GetDefaultDropHandler(), dropHintInfo);
    }
    public void DragEnter(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        ForwardDragEnter(GetDefaultDropHandler(), dropInfo);
    }
    public void DragLeave(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        ForwardDragLeave(GetDefaultDropHandler(), dropInfo);
    }
    internal static GongSolutions.Wpf.DragDrop.IDragInfo GetDragInfo(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        return dropInfo.DragInfo;
    }
    internal static System.Collections.IEnumerable GetSourceCollection(GongSolutions.Wpf.DragDrop.IDragInfo dragInfo) {
        return dragInfo.SourceCollection;
    }
    internal static System.Collections.IEnumerable GetTargetCollection(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        return dropInfo.TargetCollection;
    }
    /// <summary>
    /// Read on every call rather than cached, so the handlers always use the library's current
    /// DefaultDropHandler value.
    /// </summary>
    internal static GongSolutions.Wpf.DragDrop.IDropTarget GetDefaultDropHandler() {
        return GongSolutions.Wpf.DragDrop.DragDrop.DefaultDropHandler;
    }
    internal static void ForwardDragOver(GongSolutions.Wpf.DragDrop.IDropTarget handler, GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        handler.DragOver(dropInfo);
    }
    internal static void ForwardDrop(GongSolutions.Wpf.DragDrop.IDropTarget handler, GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        handler.Drop(dropInfo);
    }
    internal static void ForwardDropHint(GongSolutions.Wpf.DragDrop.IDropTarget handler, GongSolutions.Wpf.DragDrop.IDropHintInfo dropHintInfo) {
        handler.DropHint(dropHintInfo);
    }
    internal static void ForwardDragEnter(GongSolutions.Wpf.DragDrop.IDropTarget handler, GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        handler.DragEnter(dropInfo);
    }
    internal static void ForwardDragLeave(GongSolutions.Wpf.DragDrop.IDropTarget handler, GongSolutions.Wpf.DragDrop.IDropInfo dropInfo) {
        handler.DragLeave(dropInfo);
    }
}
