/*
 * Tests the circuit file store. Repo keeps CircuitFile rows and their CircuitRevision rows,
 * queried with SQL text and @p1 parameters. CircuitRepo wraps one file to save revisions and to
 * edit its name and folder. A module initializer first points HOME at a temporary directory, so
 * every Repo in the test run opens the same fresh database there. Deleting a file moves it to
 * Repo.TrashFolder along with its revisions, and only EmptyTrash removes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Circuit.Touch;
using Xunit;

namespace Circuit.Tests
{
    static class TestHome
    {
        /// <summary>
        /// Repo keeps its database under the documents folder of HOME: point HOME at a fresh temp dir
        /// before any test runs, so no test writes into the real home.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            // The name is unique for each run ("N" gives 32 hex digits with no hyphens), so
            // separate runs never share a database.
            var home = Path.Combine(Path.GetTempPath(), "circuit-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            // The directory is removed when the process exits; an IOException while deleting it is
            // ignored.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(home, true); } catch (IOException) { } };
        }
    }

    public class StorageTests
    {
        static CircuitFile NewFile(Repo repo)
        {
            // Each call uses a new GUID id, so tests sharing the database don't collide.
            var file = new CircuitFile { Id = Guid.NewGuid().ToString(), Name = "amp", Folder = "Lab", CreatedTime = DateTime.UtcNow };
            repo.Add(file);
            return file;
        }

        static CircuitFile Load(Repo repo, string id)
        {
            // SingleOrDefault returns null once the row is gone, which the trash test relies on.
            return repo.Query<CircuitFile>("select * from CircuitFile where Id = @p1", id).SingleOrDefault();
        }

        static int RevisionCount(Repo repo, string id)
        {
            return repo.Query<CircuitRevision>("select * from CircuitRevision where CircuitFileId = @p1", id).Count;
        }

        [Fact]
        public void SavedRevisionsAreReadBackThroughANewRepo()
        {
            string id;
            using (var repo = new Repo(true))
            {
                var file = NewFile(repo);
                id = file.Id;
                // Two revisions are saved two ways, through CircuitRepo.Save and Repo.Save. The
                // second dump contains apostrophes, which must come back unchanged.
                new CircuitRepo(repo, file).Save("Add resistor", "", "$ 1 first\n");
                repo.Save(file, "Move it", "$ 1 it's 'second'\n");
            }
            // A second Repo over the same HOME must see what the first one wrote before it was
            // disposed.
            using (var repo = new Repo(true))
            {
                var file = Load(repo, id);
                Assert.Equal("amp", file.Name);
                Assert.Equal("$ 1 it's 'second'\n", new CircuitRepo(repo, file).CurrentRevisionDump);
                // Ordering by Id returns the revisions in the order they were saved.
                var titles = repo.Query<CircuitRevision>("select * from CircuitRevision where CircuitFileId = @p1 order by Id", id).Select(r => r.Title);
                Assert.Equal(new[] { "Add resistor", "Move it" }, titles);
            }
        }

        [Fact]
        public void RenameAndMovePersistAndFoldersLeaveOutTheTrash()
        {
            using (var repo = new Repo(true))
            {
                var file = NewFile(repo);
                var cr = new CircuitRepo(repo, file);
                // Setting Name and Folder on CircuitRepo writes them to the stored file, as the
                // reload below shows.
                cr.Name = "filter";
                cr.Folder = "Audio";
                // Deleting a second file puts it in the trash folder, which Folders must still
                // leave out.
                repo.DeleteFile(NewFile(repo));
                var stored = Load(repo, file.Id);
                Assert.Equal("filter", stored.Name);
                Assert.Equal("Audio", stored.Folder);
                Assert.Contains("Audio", cr.Folders);
                Assert.DoesNotContain(Repo.TrashFolder, cr.Folders);
            }
        }

        [Fact]
        public void DeletedFileStaysInTrashUntilEmptyTrash()
        {
            using (var repo = new Repo(true))
            {
                var kept = NewFile(repo);
                var file = NewFile(repo);
                repo.Save(kept, "v1", "$ kept\n");
                repo.Save(file, "v1", "$ gone\n");
                repo.DeleteFile(file);
                // A deleted file only moves to the trash and keeps its one revision.
                Assert.Equal(Repo.TrashFolder, Load(repo, file.Id).Folder);
                Assert.Equal(1, RevisionCount(repo, file.Id));

                repo.EmptyTrash();
                // EmptyTrash removes both the file row and its revision, while the file outside
                // the trash keeps its current dump.
                Assert.Null(Load(repo, file.Id));
                Assert.Equal(0, RevisionCount(repo, file.Id));
                Assert.Equal("$ kept\n", new CircuitRepo(repo, Load(repo, kept.Id)).CurrentRevisionDump);
            }
        }
    }
}
