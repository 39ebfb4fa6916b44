namespace Notification {
    /// <summary>
    /// The unseen-item notifications a badge can watch. Each value indexes both
    /// Events.EventNames and Events.PrefKeysToCheck, so the order follows those arrays.
    /// </summary>
    public enum SimpleCheckEvent {
        Backdrop,
        CardFace,
        CardBack,
        Theme
    }
}
