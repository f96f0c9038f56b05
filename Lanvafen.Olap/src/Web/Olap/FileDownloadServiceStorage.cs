/*
 * Holds file contents in memory under GUID string keys for later download, pruned by a timer.
 * GetDownloadLink wraps content in FileData, registers it and gets a link; GetFileData looks it
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core.Extensions;
using Timer = System.Threading.Timer;

namespace Lanvafen.Web.Olap
{
	public class FileDownloadServiceStorage
	{
		private Timer _timer;

		private readonly Dictionary<string, FileData> _storage =
			new Dictionary<string, FileData>();

		public FileDownloadServiceStorage()
		{
			// Fires at once, then every 60 seconds on a thread-pool thread, which is why every
			// dictionary access is locked.
			_timer = new Timer(OnCleanUp, null, TimeSpan.Zero, TimeSpan.FromSeconds(60));
		}

		private void OnCleanUp(object state)
		{
			CleanUp();
		}

		public FileData GetFileData(string guid)
		{
			lock (_storage)
			{
				return _storage.GetValueOrDefault(guid);
			}
		}

		private string RegisterFileData(FileData fileData)
		{
			var guid = Guid.NewGuid();
			var guidString = guid.ToString();
			lock (_storage)
			{
				_storage[guidString] = fileData;
			}
			return guidString;
		}

		private void CleanUp()
		{
			lock (_storage)
			{
				foreach (var kv in _storage.Where(kv => !kv.Value.IsContentAlive).ToList())
				{
					kv.Value.CleanData();
				}
				// ToList takes a snapshot because removing from the dictionary while enumerating
				// it would throw.
				foreach (var kv in _storage.Where(kv => !kv.Value.IsAlive).ToList())
				{
					_storage.Remove(kv.Key);
				}
			}
		}

		public string GetDownloadLink(IDownloadLinkBuilder uriBuilder, string fileName, byte[] content, TimeSpan contentAliveTimeout, string errorMessage)
		{
			var fileData = new FileData(fileName, content, contentAliveTimeout, errorMessage);
			var fileGuid = RegisterFileData(fileData);
			return uriBuilder.GetDownloadLink(fileGuid);
		}
	}
}
