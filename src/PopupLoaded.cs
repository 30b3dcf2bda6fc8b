/// <summary>
/// Called once a lazily loaded popup has replaced its proxy (see PopupManager.RegisterLoadedCallback).
/// </summary>
public delegate void PopupLoaded();
