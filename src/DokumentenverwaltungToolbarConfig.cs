/*
 * Describes the default document-management toolbar as an ordered list of ToolbarItem entries. It
 * holds a Dokument group with five child actions, a separator, an Ordner group with three
 * children, a separator, and then standalone search and export entries. Each entry is created
 * lazily by its property and cached in a backing field, so the constructor and any later caller
 * share the same instances.
 */
using System.Collections.Generic;
using Rendazo.MeinGeld.Services;

namespace Rendazo.MeinGeld.Modules.Dokumentenverwaltung
{
    /// <summary>
    /// Deriving from List&lt;ToolbarItem&gt; makes the instance itself the top-level toolbar
    /// sequence; children are reached only through each group's Children list.
    /// </summary>
    public class DokumentenverwaltungToolbarConfig : List<ToolbarItem>
    {
        /// <summary>
        /// Passed as the first argument of every item, tying all entries to this module.
        /// </summary>
        private const string Module = "Dokumentenverwaltung";

        private ToolbarItem _dokument;
        private ToolbarItem _dokumentErfassen;
        private ToolbarItem _dokumentAusVorlage;
        private ToolbarItem _dokumentBearbeiten;
        private ToolbarItem _dokumentOeffnen;
        private ToolbarItem _dokumentLoeschen;
        private ToolbarItem _dokumentSeparator;

        private ToolbarItem _ordner;
        private ToolbarItem _ordnerErstellen;
        private ToolbarItem _ordnerUmbenennen;
        private ToolbarItem _ordnerLoeschen;
        private ToolbarItem _ordnerSeparator;

        private ToolbarItem _suchen;
        private ToolbarItem _exportieren;

        public DokumentenverwaltungToolbarConfig()
        {
            // The Add order is the toolbar order: document group, separator, folder group,
            // separator, search, export. The children are listed once their group exists, since
            // each child's getter reads its group as parent.
            Dokument.Children = new List<Services.BaseClasses.CustomizableBaseItem>(){DokumentErfassen, DokumentAusVorlage, DokumentBearbeiten, DokumentOeffnen, DokumentLoeschen};
            Ordner.Children = new List<Services.BaseClasses.CustomizableBaseItem>() { OrdnerErstellen, OrdnerUmbenennen, OrdnerLoeschen };
            Add(Dokument);
            Add(DokumentSeparator);

            Add(Ordner);
            Add(OrdnerSeparator);

            Add(Suchen);
            Add(Exportieren);
        }

        /// <summary>
        /// Group items and separators get a null parent; child getters pass their group's property,
        /// so reading a child first creates its group if needed.
        /// </summary>
        public ToolbarItem Dokument => this._dokument ?? (this._dokument = new ToolbarItem(Module, true, "Dokument", null));
        /// <summary>
        /// The second constructor argument is false only for DokumentAusVorlage, DokumentLoeschen,
        /// OrdnerUmbenennen and OrdnerLoeschen; every other item in this class passes true.
        /// </summary>
        public ToolbarItem DokumentErfassen => this._dokumentErfassen ?? (this._dokumentErfassen = new ToolbarItem(Module, true, "Dokument erfassen", this.Dokument, true));
        public ToolbarItem DokumentAusVorlage => this._dokumentAusVorlage ?? (this._dokumentAusVorlage = new ToolbarItem(Module, false, "Dokument aus Vorlage erfassen", this.Dokument, true));
        public ToolbarItem DokumentBearbeiten => this._dokumentBearbeiten ?? (this._dokumentBearbeiten = new ToolbarItem(Module, true, "Dokument bearbeiten", this.Dokument, true));
        public ToolbarItem DokumentOeffnen => this._dokumentOeffnen ?? (this._dokumentOeffnen = new ToolbarItem(Module, true, "Dokument öffnen", this.Dokument, true));
        public ToolbarItem DokumentLoeschen => this._dokumentLoeschen ?? (this._dokumentLoeschen = new ToolbarItem(Module, false, "Dokument löschen", this.Dokument, true));
        /// <summary>
        /// Both separators use this header but are separate objects, so each keeps its own position
        /// in the list.
        /// </summary>
        public ToolbarItem DokumentSeparator => this._dokumentSeparator ?? (this._dokumentSeparator = new ToolbarItem(Module, true, "-- Trennlinie --", null));

        public ToolbarItem Ordner => this._ordner ?? (this._ordner = new ToolbarItem(Module, true, "Ordner", null));
        public ToolbarItem OrdnerErstellen => this._ordnerErstellen ?? (this._ordnerErstellen = new ToolbarItem(Module, true, "Ordner erstellen", this.Ordner, true));
        public ToolbarItem OrdnerUmbenennen => this._ordnerUmbenennen ?? (this._ordnerUmbenennen = new ToolbarItem(Module, false, "Ordner umbenennen", this.Ordner, true));
        public ToolbarItem OrdnerLoeschen => this._ordnerLoeschen ?? (this._ordnerLoeschen = new ToolbarItem(Module, false, "Ordner löschen", this.Ordner, true));
        public ToolbarItem OrdnerSeparator => this._ordnerSeparator ?? (this._ordnerSeparator = new ToolbarItem(Module, true, "-- Trennlinie --", null));

        /// <summary>
        /// Search and export set a DisplayHeader that differs from the header passed to the
        /// constructor.
        /// </summary>
        public ToolbarItem Suchen => this._suchen ?? (this._suchen = new ToolbarItem(Module, true, "Suchen", null) { DisplayHeader = "Erweiterte Suche" });
        public ToolbarItem Exportieren => this._exportieren ?? (this._exportieren = new ToolbarItem(Module, true, "Exportieren", null) { DisplayHeader = "Export" });
    }
}
