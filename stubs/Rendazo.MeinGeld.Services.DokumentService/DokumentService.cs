// Stand-in for the host's document service: event arguments, file validation, folder model, links.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.DokumentService
{
    public class DragDropHelper
    {
    }

    public class DocumentOpenEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class DocumentCreatedEventArgs : EventArgs
    {
        public DocumentCreatedEventArgs(Dokument dokument)
        {
            Dokument = dokument;
        }

        public Dokument Dokument { get; }
    }

    /// <summary>
    /// Checks whether the documents' files exist. The set of missing documents is one for the whole
    /// process, so a new manager already holds what an earlier one found.
    /// </summary>
    public class DocumentValidationManager
    {
        private static readonly Dictionary<Guid, Dokument> Missing = new Dictionary<Guid, Dokument>();

        public event EventHandler MissingStateChanged;

        public event EventHandler ValidationCompleted;

        public Dictionary<Guid, Dokument> MissingDocuments
        {
            get
            {
                lock (Missing)
                    return new Dictionary<Guid, Dokument>(Missing);
            }
        }

        public Task ValidateAsync(IEnumerable<Dokument> dokumente)
        {
            List<Dokument> toCheck = dokumente.ToList();
            return Task.Run(() =>
            {
                bool changed = false;
                lock (Missing)
                {
                    foreach (Dokument dokument in toCheck)
                    {
                        if (File.Exists(dokument.Dateiname))
                            changed |= Missing.Remove(dokument.Id);
                        else if (!Missing.ContainsKey(dokument.Id))
                        {
                            Missing[dokument.Id] = dokument;
                            changed = true;
                        }
                    }
                }
                if (changed)
                    MissingStateChanged?.Invoke(this, EventArgs.Empty);
                ValidationCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        public Task ValidateAsync(DokumentOrdner ordner) => ValidateAsync(ordner.DokumentInOrdners.Select(link => link.Dokument));

        public void UpdateMissing()
        {
            List<Dokument> stored = DataProviderContainer.DefaultUnitOfWork.GetRepository<Dokument>().GetAll();
            lock (Missing)
            {
                foreach (Dokument dokument in Missing.Values.Except(stored).ToList())
                    Missing.Remove(dokument.Id);
            }
        }
    }

    /// <summary>
    /// Stores and removes the links between documents and folders, on both sides' lists.
    /// </summary>
    internal static class DokumentLinks
    {
        public static void Link(IUnitOfWork unitOfWork, Dokument dokument, DokumentOrdner ordner)
        {
            DokumentInOrdner link = new DokumentInOrdner { Dokument = dokument, DokumentOrdner = ordner };
            dokument.DokumentInOrdners.Add(link);
            ordner.DokumentInOrdners.Add(link);
            unitOfWork.GetRepository<DokumentInOrdner>().Add(link);
        }

        public static void Unlink(IUnitOfWork unitOfWork, IEnumerable<DokumentInOrdner> links)
        {
            foreach (DokumentInOrdner link in links.ToList())
            {
                link.Dokument.DokumentInOrdners.Remove(link);
                link.DokumentOrdner.DokumentInOrdners.Remove(link);
                unitOfWork.GetRepository<DokumentInOrdner>().Delete(link);
            }
        }
    }
}

namespace Rendazo.MeinGeld.Services.DokumentService.Model
{
    public class DocumentFolderModel
    {
        public List<DokumentOrdner> Ordner => DataProviderContainer.DefaultUnitOfWork.GetRepository<DokumentOrdner>().GetAll();
    }
}
