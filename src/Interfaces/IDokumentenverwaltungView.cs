namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung.Interfaces
{
    /// <summary>
    /// The container maps this interface to the module's main view.
    /// </summary>
    public interface IDokumentenverwaltungView
    {
    }
}
