// Stand-in for the host's entities: the document entities and the other repositories' types.
using System;
using System.Collections.Generic;

namespace Rendazo.MeinGeld.Services.PocoEntities
{
    public class Dokument
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Dateiname { get; set; }

        public List<string> Schlagworte { get; set; } = new List<string>();

        public List<DokumentInOrdner> DokumentInOrdners { get; set; } = new List<DokumentInOrdner>();
    }

    public class DokumentOrdner
    {
        public string Name { get; set; }

        public List<DokumentInOrdner> DokumentInOrdners { get; set; } = new List<DokumentInOrdner>();
    }

    /// <summary>
    /// Links a document and a folder; whoever links them adds this to both sides' lists.
    /// </summary>
    public class DokumentInOrdner
    {
        public Dokument Dokument { get; set; }

        public DokumentOrdner DokumentOrdner { get; set; }
    }

    public class DokumentZuordnung
    {
        public Dokument Dokument { get; set; }
    }

    public class Konto
    {
        public const int IdxKontoname = 1;
        public const int IdxKontonummer = 2;
    }

    public class Adresse
    {
    }

    public class Buchung
    {
    }

    public class Termin
    {
    }

    public class VdSwhZaehler
    {
    }

    public class VDAutoTyp
    {
    }

    public class Wertpapier
    {
    }

    public class DepotOrder
    {
    }

    public class FPlanMaster
    {
    }
}

namespace Rendazo.MeinGeld.Services.PocoEntities.Interface
{
    public interface IStateInfos
    {
        bool SummarizedWithModifiedProperties { get; set; }

        ISummarizedStateInfos SummarizedInfos { get; }
    }

    public interface ISummarizedStateInfos
    {
        int DeleteCount { get; }

        bool IsModified(int propertyIndex);
    }
}
