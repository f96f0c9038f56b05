/*
 * Runs the StorageManager client against a DataLoaderService hosted over BasicHttpBinding in a
 * second AppDomain. That domain's config file points the service address at a free loopback port
 * and the storage root at a fresh temporary directory. StorageClient lives in that domain and is
 * reached through a MarshalByRefObject proxy; its Invoke turns the manager's completion event into
 * a blocking call. The test drives one reused StorageActionArgs object through listing, saving,
 * folder saving, moving, loading and folder deletion, and checks each answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using Lanvafen.AgOlap.Service;
using Lanvafen.Analytics.PivotGrid.Server.Services;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Types;
using Xunit;

namespace Lanvafen.Client.Tests
{
    /// <summary>
    /// Putting the class in the "Thread pool" collection keeps xUnit from running it at the same
    /// time as other classes in that collection.
    /// </summary>
    [Collection("Thread pool")]
    public class StorageManagerTests
    {
        /// <summary>
        /// The storage controls' StorageManager and the site's service, in a domain whose config file
        /// names the service's address and a storage root of the test's own.
        /// </summary>
        public class StorageClient : MarshalByRefObject
        {
            /// <summary>
            /// The handler is attached in the constructor, so it is in place before any Invoke.
            /// </summary>
            private readonly StorageManager _manager = new StorageManager();
            private ServiceHost _host;

            public StorageClient()
            {
                _manager.InvokeCompleted += OnInvokeCompleted;
            }

            /// <summary>
            /// Open must run before Close, which otherwise meets a null _host.
            /// </summary>
            public void Open(string address)
            {
                _host = new ServiceHost(typeof(DataLoaderService));
                _host.AddServiceEndpoint(typeof(IDataLoaderService), new BasicHttpBinding(), address);
                _host.Open();
            }

            public void Close()
            {
                _host.Close();
            }

            /// <summary>
            /// One request as the storage controls send it; the content of the answer.
            /// </summary>
            public string Invoke(string schema)
            {
                // The TaskCompletionSource travels as the request's user state; OnInvokeCompleted
                // gets it back from e.UserState and completes it, so Invoke can block until the
                // answer arrives.
                var answer = new TaskCompletionSource<DataLoaderEventArgs>();
                _manager.Invoke(this, schema, answer);
                // Waits at most 30 seconds, so an unanswered request ends in TimeoutException
                // instead of hanging the test.
                if (!answer.Task.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("no answer");
                var e = answer.Task.Result;
                // A transport error and an answer of content type Error both become
                // InvalidOperationException, carrying the error's message or the answer's content.
                if (e.Error != null || e.Result.ContentType == InvokeContentType.Error)
                    throw new InvalidOperationException(e.Error != null ? e.Error.Message : e.Result.Content);
                return e.Result.Content;
            }

            /// <summary>
            /// The cast holds because Invoke is the only caller of _manager.Invoke here, and it
            /// always passes a TaskCompletionSource.
            /// </summary>
            private void OnInvokeCompleted(object sender, DataLoaderEventArgs e)
            {
                ((TaskCompletionSource<DataLoaderEventArgs>)e.UserState).SetResult(e);
            }
        }

        [Fact]
        public void StorageManager_ListsSavesMovesFilesIntoFoldersAndGlobalAndDeletesAFolder()
        {
            // A listener on port 0 gets a free port from the system; the port is read and the
            // listener stopped so the service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/DataLoaderService.svc";
            listener.Stop();
            var storage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key='DataLoaderService.Address' value='" + address + "' />" +
                "<add key='OlapStorageRootPath' value='" + storage + "' /></appSettings></configuration>");
            // The new domain reads its settings from the written config file and loads assemblies
            // from the test's own base directory.
            var domain = AppDomain.CreateDomain("storage", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // The client is built in the new domain and comes back as a proxy, so each call
            // crosses the domain boundary.
            var client = (StorageClient)domain.CreateInstanceAndUnwrap(typeof(StorageClient).Assembly.FullName, typeof(StorageClient).FullName);
            client.Open(address);
            try
            {
                // As ObjectDescriptionListControl sends them: one args object, whose Content stays "" after GetFolders.
                var args = new StorageActionArgs { ActionType = StorageActionTypes.GetFolders, ContentType = StorageContentTypes.PivotTable, Content = "" };
                // send serializes args as they are at call time, so each step changes fields of
                // the shared args before sending.
                Func<string> send = () => client.Invoke(XmlSerializationUtility.Obj2XmlStr(args));
                // list leaves ActionType at GetList, so every later step sets ActionType again
                // before sending.
                Func<List<StorageFileDescription>> list = () =>
                {
                    args.ActionType = StorageActionTypes.GetList;
                    return XmlSerializationUtility.XmlStr2Obj<List<StorageFileDescription>>(send());
                };

                // A new user's folder structure is an empty one.
                var root = XmlSerializationUtility.XmlStr2Obj<StorageFolderDescription>(send());
                Assert.NotNull(root);
                Assert.Empty(root.Folders);

                args.ActionType = StorageActionTypes.Save;
                foreach (var name in new[] { "A", "B" })
                {
                    args.FileDescription = new StorageFileDescription { Description = new ObjectDescription { Name = name } };
                    args.Content = "<MdxLayoutWrapper>" + name + "</MdxLayoutWrapper>";
                    send();
                }
                var files = list();
                // Names are sorted because the listing order is not part of what is checked.
                Assert.Equal(new[] { "A", "B" }, files.Select(d => d.Description.Name).OrderBy(n => n));

                // As FolderChoiceCtrl saves the folders it makes: the whole structure as XML in Content.
                var folder = new StorageFolderDescription("Reports", root);
                var global = new StorageFolderDescription("Global", root, true);
                args.ActionType = StorageActionTypes.SaveFolder;
                // Both folders were created with root as parent, and root is serialized whole; the
                // final GetFolders finds Global alone once Reports is deleted.
                args.Content = XmlSerializationUtility.Obj2XmlStr(root, "Lanvafen.UILibrary.Olap");
                client.Invoke(XmlSerializationUtility.Obj2XmlStr(args, "Lanvafen.UILibrary.Olap"));

                // A is moved into Global as ObjectDescriptionListControl moves across sides: listed once, with its content.
                args.FileDescription = files.Single(d => d.Description.Name == "A");
                // The move sends the listed description with a new FolderId, IsSystem set and
                // empty content; the Load below shows that the stored content survives.
                args.FileDescription.FolderId = global.Id;
                args.FileDescription.Description.IsSystem = true;
                args.ActionType = StorageActionTypes.MoveFileToFolder;
                args.Content = "";
                send();
                // Still exactly A and B, so the move did not duplicate A.
                Assert.Equal(new[] { "A", "B" }, list().Select(d => d.Description.Name).OrderBy(n => n));
                // The description is listed again so that Load sends the record as it stands after
                // the move.
                args.FileDescription = list().Single(d => d.Description.Name == "A");
                Assert.True(args.FileDescription.Description.IsSystem);
                args.ActionType = StorageActionTypes.Load;
                Assert.Equal("<MdxLayoutWrapper>A</MdxLayoutWrapper>", send());

                // B is put into a folder: its listed description saved again, without content.
                args.FileDescription = files.Single(d => d.Description.Name == "B");
                args.FileDescription.FolderId = folder.Id;
                args.ActionType = StorageActionTypes.Save;
                args.Content = "";
                // Saving with empty content keeps the stored content, as the following Load
                // returns B's original XML.
                send();
                args.ActionType = StorageActionTypes.Load;
                Assert.Equal("<MdxLayoutWrapper>B</MdxLayoutWrapper>", send());

                // As FolderChoiceCtrl deletes a folder: the folder as XML in Content.
                args.ActionType = StorageActionTypes.DeleteFolder;
                args.Content = XmlSerializationUtility.Obj2XmlStr(folder, "Lanvafen.UILibrary.Olap");
                client.Invoke(XmlSerializationUtility.Obj2XmlStr(args, "Lanvafen.UILibrary.Olap"));
                // Deleting Reports removes B with it and leaves A, which is in Global.
                Assert.Equal(new[] { "A" }, list().Select(d => d.Description.Name));
                args.ActionType = StorageActionTypes.GetFolders;
                Assert.Equal(new[] { global.Id }, XmlSerializationUtility.XmlStr2Obj<StorageFolderDescription>(send()).Folders.Select(f => f.Id));
            }
            finally
            {
                // The host is closed, and the config file and storage directory are removed, even
                // when an assertion has failed.
                client.Close();
                // The domain stays loaded: under Mono, a WCF client of a later domain crashes the process once one is unloaded.
                File.Delete(config);
                Directory.Delete(storage, true);
            }
        }
    }
}
