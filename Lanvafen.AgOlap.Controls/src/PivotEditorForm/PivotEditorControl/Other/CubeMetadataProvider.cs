/*
 * Loads the level-property metadata of one cube through an injected data loader, keeps the
 * deserialized result, and returns the non-system level properties of a hierarchy. Callers set
 * Connection, CubeName and OlapDataLoader, then call UpdateCubeMetaData; GetCustomProperties
 * throws until that load's continuation has stored the metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
	internal class CubeMetadataProvider
	{
		private readonly General.ILogService _logService;

		public CubeMetadataProvider( General.ILogService logService )
		{
			_logService = logService;
		}

		public string Connection { get; set; }

		public string CubeName { get; set; }

		public IDataLoader OlapDataLoader { get; set; }

		private CubeDefInfo _cubeDefInfo;

		public void UpdateCubeMetaData(Action afterAction, Action<Exception> errorAction)
		{
			if ( string.IsNullOrEmpty( Connection ) ||
				 string.IsNullOrEmpty( CubeName ) ||
				 OlapDataLoader == null )
				throw new ArgumentNullException();

			var pars = CommandHelper.CreateGetCubeMetadataArgs( Connection, CubeName, MetadataQueryType.LevelPropeties );
			pars.Connection = Connection;
			var task = OlapDataLoader.CreateLoadTask( pars );
			// Faulted loads go to errorAction and successful ones store the metadata and then call
			// afterAction; a cancelled load calls neither.
			task.ContinueWith( p =>
								{
									if ( p.Status == System.Threading.Tasks.TaskStatus.Faulted && p.Exception != null )
									{
										if ( errorAction != null )
											errorAction( p.Exception );
									}
									else if ( p.Status == System.Threading.Tasks.TaskStatus.RanToCompletion )
									{
										_cubeDefInfo = CubeDefInfo.Deserialize( p.Result );
										afterAction();
									}
								}
				);
		}

		public List<LevelPropertyInfo> GetCustomProperties( string hierarchy )
		{
			// Throws until a load has completed successfully.
			if ( _cubeDefInfo == null )
				throw new ArgumentNullException();

			var h = _cubeDefInfo.GetHierarchy( hierarchy );
			// An unknown hierarchy name gives an empty list rather than an exception.
			if ( h == null )
				return new List<LevelPropertyInfo>();

			// Keeps only properties whose IsSystem flag is false.
			var customProps = from prop in h.GetLevelProperties( string.Empty )
							  where !prop.Value.IsSystem
							  select prop.Value;

			return customProps.ToList();
		}
	}
}
