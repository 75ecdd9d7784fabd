/*
 * Tests that drive the document view model over the in-memory unit of work. The constructor seeds
 * two folders and three documents, each linked to one folder and tagged with one keyword, plus one
 * assignment for _mietvertrag, and writes a small file for each document. Only then does it build
 * the view model. Each fact acts on it and checks the table rows, the folder entries with their
 * counts, the selection or the detail panes. Helpers link documents to folders on both sides and
 * run the dispatcher queue when an assertion depends on work queued there.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung;
using Rendazo.MeinGeld.Modules.Dokumentenverwaltung.ViewModel;
using Rendazo.MeinGeld.Services;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.PocoEntities;
using Unity;
using Xunit;

namespace Dokumentenverwaltung.Tests
{
    /// <summary>
    /// Each test acts on the view model as the user would: a folder or row selected, a search
    /// typed, a command run. All tests share one collection, since the default unit of work,
    /// Config and the missing-documents set are static.
    /// </summary>
    [Collection("Dokumentenverwaltung")]
    public class DokumentenverwaltungViewModelTests : IDisposable
    {
        // One folder for every test, and never deleted: a validation that a test started may still
        // check these files after the test, and a file gone then would mark its document missing
        // in the shared set.
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "Dokumentenverwaltung.Tests");
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test starts from an empty unit of
        /// work of its own.
        /// </summary>
        private readonly UnitOfWork _unitOfWork = new UnitOfWork();
        private readonly DokumentOrdner _rechnungen;
        private readonly DokumentOrdner _vertraege;
        private readonly Dokument _strom;
        private readonly Dokument _wasser;
        private readonly Dokument _mietvertrag;
        private readonly DokumentZuordnung _mietvertragZuordnung;
        /// <summary>
        /// Built after all seeding, so the repositories already hold every folder, document and
        /// assignment when it is constructed.
        /// </summary>
        private readonly DokumentenverwaltungViewModel _viewModel;

        public DokumentenverwaltungViewModelTests()
        {
            // CreateDirectory does nothing when the folder already exists, so every test may call
            // it.
            Directory.CreateDirectory(_directory);
            // The view model receives only a container, so the data it shows comes through this
            // static. Until this line, the static still points at the previous test's unit of
            // work.
            DataProviderContainer.DefaultUnitOfWork = _unitOfWork;
            // Insertion order matters: the facts expect _rechnungen before _vertraege in the tree
            // and _strom before _wasser in the table.
            _rechnungen = AddOrdner("Rechnungen");
            _vertraege = AddOrdner("Verträge");
            _strom = AddDokument("Rechnung Strom", _rechnungen, "Energie");
            _wasser = AddDokument("Rechnung Wasser", _rechnungen, "Wasser");
            _mietvertrag = AddDokument("Mietvertrag", _vertraege, "Wohnung");
            // Only _mietvertrag gets an assignment, so the details test can expect exactly this
            // one in Zuordnungen.
            _mietvertragZuordnung = new DokumentZuordnung { Dokument = _mietvertrag };
            _unitOfWork.GetRepository<DokumentZuordnung>().Add(_mietvertragZuordnung);
            _viewModel = new DokumentenverwaltungViewModel(new UnityContainer());
        }

        public void Dispose() => _viewModel.Dispose();

        [Fact]
        public void SelectingAFolderShowsExactlyItsDocuments()
        {
            // No folder has been selected by the test yet, so the first folder added is expected
            // to be selected, with its two documents in the order they were added.
            Assert.Equal(_rechnungen, _viewModel.OrdnerControlViewModel.SelectedOrdner);
            Assert.Equal(new[] { _strom, _wasser }, _viewModel.TableViewModel.Dokumente);

            // Setting the selection alone is expected to refilter the table; no command runs.
            _viewModel.OrdnerControlViewModel.SelectedOrdner = _vertraege;

            Assert.Equal(new[] { _mietvertrag }, _viewModel.TableViewModel.Dokumente);
        }

        [Fact]
        public void ToolbarGroupsListTheirEntriesInOrder()
        {
            DokumentenverwaltungToolbarConfig toolbar = _viewModel.ToolbarConfig;

            // The entries are compared by reference and in order, so each group must hold the very
            // instances the config exposes as properties.
            Assert.Equal(new CustomizableBaseItem[] { toolbar.DokumentErfassen, toolbar.DokumentAusVorlage, toolbar.DokumentBearbeiten, toolbar.DokumentOeffnen, toolbar.DokumentLoeschen }, toolbar.Dokument.Children);
            Assert.Equal(new CustomizableBaseItem[] { toolbar.OrdnerErstellen, toolbar.OrdnerUmbenennen, toolbar.OrdnerLoeschen }, toolbar.Ordner.Children);
        }

        [Fact]
        public void SearchNarrowsTableAndTreeAndClearingRestoresTheTree()
        {
            // Only _mietvertrag contains "MIET" when case is ignored. The search is expected to
            // narrow the tree as well, down to _vertraege with a count of 1.
            _viewModel.FilterBarViewModel.SearchText = "MIET";

            Assert.Equal(new[] { _mietvertrag }, _viewModel.TableViewModel.Dokumente);
            Assert.Equal(new[] { (_vertraege, 1) }, _viewModel.OrdnerControlViewModel.Folders.Select(entry => (entry.Ordner, entry.Count)));

            // Clearing is expected to bring back both folders with their full counts. The table
            // still holds only _mietvertrag, not the two documents of the folder selected at
            // start.
            _viewModel.FilterBarViewModel.SearchText = string.Empty;

            Assert.Equal(new[] { (_rechnungen, 2), (_vertraege, 1) }, _viewModel.OrdnerControlViewModel.Folders.Select(entry => (entry.Ordner, entry.Count)));
            Assert.Equal(new[] { _mietvertrag }, _viewModel.TableViewModel.Dokumente);

            // Run with null: the command needs no parameter to give the search box focus.
            _viewModel.NavigateToSearchCommand.Execute(null);

            Assert.True(_viewModel.FilterBarViewModel.IsSearchFocused);
        }

        [Fact]
        public void CapturingAFileStoresItInTheShownFolder()
        {
            // The captured document is found later by this full path in Dateiname.
            string path = WriteFile("Kontoauszug.pdf");

            // The path is the command parameter, and no folder is passed. The folder selected at
            // start, _rechnungen, is therefore expected to receive the document.
            _viewModel.CaptureDocumentCommand.Execute(path);

            Dokument captured = Assert.Single(_unitOfWork.GetRepository<Dokument>().GetAll(), dokument => dokument.Dateiname == path);
            Assert.Equal(_rechnungen, captured.DokumentInOrdners.Single().DokumentOrdner);
            Assert.Contains(captured, _viewModel.TableViewModel.Dokumente);
            // Two seeded documents plus the captured one give 3.
            Assert.Equal(3, CountOf(_rechnungen));
        }

        [Fact]
        public void CapturingFromATemplateSelectsTheFolderItsCopyWasPlacedInLast()
        {
            // _strom now lies in _rechnungen first and _vertraege last. The copy made from it is
            // expected to land in _vertraege, and that folder is then selected.
            Link(_strom, _vertraege);
            // The template is taken from the selected rows, so _strom is added there directly.
            _viewModel.TableViewModel.SelectedRows.Add(_strom);

            _viewModel.CaptureDocumentFromTemplateCommand.Execute(null);

            Assert.Equal(_vertraege, _viewModel.OrdnerControlViewModel.SelectedOrdner);
            // The copy is a different document that shares _strom's Dateiname.
            Assert.Contains(_viewModel.TableViewModel.Dokumente, dokument => dokument != _strom && dokument.Dateiname == _strom.Dateiname);
        }

        [Fact]
        public void DeletingTheSelectedRowRemovesItAndLowersTheCount()
        {
            // The delete command acts on the selected rows, here only _strom.
            _viewModel.TableViewModel.SelectedRows.Add(_strom);

            _viewModel.DeleteDocumentCommand.Execute(null);

            Assert.Equal(new[] { _wasser }, _viewModel.TableViewModel.Dokumente);
            // _rechnungen falls from 2 documents to 1.
            Assert.Equal(1, CountOf(_rechnungen));
        }

        [Fact]
        public void FirstDoubleClickShowsTheDetailsInsteadOfOpening()
        {
            // With the details hidden, the double-click is expected to show them and mark the
            // event handled, instead of opening the file.
            _viewModel.IsDetailsVisible = false;
            bool handled = false;
            // Subscribed after the view model was built. Delegates run in order of subscription,
            // so any handler the view model added runs first, and this one reads Handled as that
            // handler left it.
            _viewModel.TableViewModel.DataGridMouseDoubleClick += (sender, args) => handled = args.Handled;

            _viewModel.TableViewModel.RaiseDataGridMouseDoubleClick(_strom);

            Assert.True(handled);
            Assert.True(_viewModel.IsDetailsVisible);
            Assert.True(_viewModel.DocumentPreviewViewModel.IsVisible);
            // A second, fresh view model is expected to show the preview as well, so the
            // visibility set here outlasts the instance that set it. The using block disposes this
            // second instance before the test ends.
            using (DokumentenverwaltungViewModel next = new DokumentenverwaltungViewModel(new UnityContainer()))
                Assert.True(next.DocumentPreviewViewModel.IsVisible);
        }

        [Fact]
        public void SetSelectedDocumentSelectsItsFolderRowAndDetails()
        {
            // _mietvertrag lies only in _vertraege, so that folder is expected to be selected,
            // with the document as the only selected row.
            _viewModel.SetSelectedDocument(_mietvertrag);

            Assert.Equal(_vertraege, _viewModel.OrdnerControlViewModel.SelectedOrdner);
            Assert.Equal(new[] { _mietvertrag }, _viewModel.TableViewModel.SelectedRows);

            // Keywords, assignments and preview are expected to be filled only after the queued
            // work runs, so the queue is run before they are checked.
            RunDispatcherQueue();

            Assert.Equal(new[] { "Wohnung" }, _viewModel.KeywordViewModel.Keywords);
            Assert.Equal(new[] { _mietvertragZuordnung }, _viewModel.RelationshipViewModel.Zuordnungen);
            Assert.Equal(_mietvertrag, _viewModel.DocumentPreviewViewModel.PreviewDokument);
        }

        [Fact]
        public void LinkStoredWhileInactiveRefiltersOnlyOnActivation()
        {
            // Link fills both entities' lists but adds nothing to a repository. The view model
            // therefore has no change to react to yet.
            DokumentInOrdner link = Link(_mietvertrag, _rechnungen);

            // In this repository, Add raises ObjectSetChanged. The view model has not been
            // activated, so the refilter is expected to wait.
            _unitOfWork.GetRepository<DokumentInOrdner>().Add(link);

            Assert.DoesNotContain(_mietvertrag, _viewModel.TableViewModel.Dokumente);

            // Activation runs what was deferred, so _mietvertrag now shows under the selected
            // _rechnungen.
            _viewModel.IsActive = true;

            Assert.Contains(_mietvertrag, _viewModel.TableViewModel.Dokumente);
        }

        /// <summary>
        /// Called only from the constructor, before the view model exists.
        /// </summary>
        private DokumentOrdner AddOrdner(string name)
        {
            DokumentOrdner ordner = new DokumentOrdner { Name = name };
            _unitOfWork.GetRepository<DokumentOrdner>().Add(ordner);
            return ordner;
        }

        private Dokument AddDokument(string name, DokumentOrdner ordner, string schlagwort)
        {
            // A real file is written for each document, so its Dateiname names a path that exists.
            Dokument dokument = new Dokument { Id = Guid.NewGuid(), Name = name, Dateiname = WriteFile(name + ".pdf") };
            dokument.Schlagworte.Add(schlagwort);
            _unitOfWork.GetRepository<Dokument>().Add(dokument);
            // The link goes into its own repository as well as into both entities' lists, which
            // Link fills.
            _unitOfWork.GetRepository<DokumentInOrdner>().Add(Link(dokument, ordner));
            return dokument;
        }

        /// <summary>
        /// Adds nothing to a repository. The inactive-link test adds the link itself to raise the
        /// change event, while the template test relies only on the lists.
        /// </summary>
        private static DokumentInOrdner Link(Dokument dokument, DokumentOrdner ordner)
        {
            DokumentInOrdner link = new DokumentInOrdner { Dokument = dokument, DokumentOrdner = ordner };
            dokument.DokumentInOrdners.Add(link);
            ordner.DokumentInOrdners.Add(link);
            return link;
        }

        private string WriteFile(string fileName)
        {
            string path = Path.Combine(_directory, fileName);
            // The content is just the file name. A file of the same name left by an earlier test
            // is overwritten.
            File.WriteAllText(path, fileName);
            return path;
        }

        /// <summary>
        /// Single throws when the folder is absent from the tree or listed twice, which fails the
        /// calling test.
        /// </summary>
        private int CountOf(DokumentOrdner ordner) => _viewModel.OrdnerControlViewModel.Folders.Single(entry => entry.Ordner == ordner).Count;

        /// <summary>
        /// Runs what the view model queued on this thread's dispatcher, as the UI thread would.
        /// </summary>
        private static void RunDispatcherQueue()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // SystemIdle is the lowest priority the dispatcher still processes, so this item runs
            // after everything queued at higher priorities and then ends the frame.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => frame.Continue = false));
            // PushFrame blocks and processes the queue until Continue turns false.
            Dispatcher.PushFrame(frame);
        }
    }
}
