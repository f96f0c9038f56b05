/*
 * Sends pivot data out for export through a HandlerManager and reports progress through two
 * events. Each Run method first raises ExportStartedEvent and then builds a save-file dialog. The
 * XLSX and layout paths create a new HandlerManager for each call and subscribe to its
 * HandlerFinishedEvent, which is passed on as ExportFinishedEvent. Before calling the handler,
 * RunExportXLSX also stores the pivot grid options for the current theme as XML in the shared
 * export options.
 */
using System;
using System.Windows;
using Lanvafen.AgOlap.Controls;
using Lanvafen.AgOlap.Controls.PivotGrid;
using Lanvafen.AgOlap.Controls.PivotGrid.Conditions;
using Lanvafen.AgOlap.Managers;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Common;
using System.Windows.Controls;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using System.Linq;
using System.Collections.Generic;
using Lanvafen.Olap.Common.Utilities.Serialization;
using garsaNex.XamlCore.Theming;

namespace Lanvafen.AgOlap.Export
{
    public class ExportManager
    {
           #region Fields
           CellSetDataProvider Provider;
           /// <summary>
           /// When this flag is true, no save dialog is shown and the handlers get a dialog result
           /// of false.
           /// </summary>
           bool IsAutoOpenExportedExcelFile = false;

           /// <summary>
           /// Shared with the handlers: RunExportXLSX writes PivotGridOptionsStr into it before
           /// each call, so the value from the latest call stays in place.
           /// </summary>
           Lanvafen.Olap.Core.Common.ExportOptions _exportOptions;
           public Lanvafen.Olap.Core.Common.ExportOptions ExportOptions 
           { 
               get { return _exportOptions; }
               set { _exportOptions = value; }
           }
           string ExportedFileName;

        #endregion

        public event EventHandler ExportStartedEvent;

        /// <summary>
        /// Copies nothing and checks for subscribers, so raising the event with no listeners does
        /// nothing.
        /// </summary>
        protected virtual void OnExportStartedEvent()
        {
            if (this.ExportStartedEvent != null)
            {
                this.ExportStartedEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler ExportFinishedEvent;

        protected virtual void OnExportFinishedEvent()
        {
            if (this.ExportFinishedEvent != null)
            {
                this.ExportFinishedEvent(this, EventArgs.Empty);
            }
        }
        
        public void RunExportXML(List<CellConditionsDescriptor> customCellsConditions)
        {
            this.OnExportStartedEvent();
            // The extension is added only when a name is already set, so a null or empty name
            // stays empty.
            if (!string.IsNullOrEmpty(ExportedFileName))
            {
                ExportedFileName = ExportedFileName + ".xml";
            }

            var sfd = new SaveFileDialog {
                Filter = Localization.SaveDialog_Filter_XmlFiles, 
                DefaultExt = ".xml", 
                FilterIndex = 1 
            };
            throw new Exception("Refactoring");
        }
        /// <summary>
        /// Passes the handler's completion on to this manager's subscribers, so ExportFinishedEvent
        /// fires only after the handler reports that it is done.
        /// </summary>
        void handlerManager_HandlerFinishedEvent(object sender, EventArgs e)
        {
            this.OnExportFinishedEvent();
        }

        public ExportManager(Lanvafen.Olap.Core.Common.ExportOptions exportOptions)
        {
            _exportOptions = exportOptions;
        }

        public void RunExportXLSX()
        {
            this.OnExportStartedEvent();
            
            // This appends on every call, so a second export with the same manager produces a name
            // such as "report.xlsx.xlsx".
            if (!string.IsNullOrEmpty(ExportedFileName))
                ExportedFileName = ExportedFileName + ".xlsx";
           
            var sfd = new SaveFileDialog
            {
                Filter = Localization.SaveDialog_Filter_XlsFiles,
                DefaultExt = ".xlsx",
                FilterIndex = 1
            };


            // The result starts as false, so when the dialog is skipped the handler gets false and
            // not null.
            bool? dr = false;
            if (!IsAutoOpenExportedExcelFile)
            {
                dr = sfd.ShowDialog();
            }
            
            var themeName = ThemeManager.Current.Name;
            // Picks the options entry whose key equals the active theme name; the entry's Value is
            // then serialized into the export options.
            var initPivotGridOptions = PivotGridOptionsResource.ThemeOptions.FirstOrDefault(item => item.Key == themeName);
            _exportOptions.PivotGridOptionsStr = XmlSerializationUtility.Obj2XmlStr(initPivotGridOptions.Value);
            HandlerManager handlerManager = new HandlerManager();
            handlerManager.HandlerFinishedEvent += this.handlerManager_HandlerFinishedEvent;
            // The file name, the options, the auto-open flag, the dialog and its result all go to
            // the handler, and it decides what to do with them.
            handlerManager.CallExportXLSXHandler(ExportedFileName, _exportOptions, IsAutoOpenExportedExcelFile,
                sfd, dr, "ExportXLSXHandler.ashx");
        }

        public void RunExportLayout()
        {
            this.OnExportStartedEvent();
            var sfd = new SaveFileDialog
            {
                Filter = Localization.SaveDialog_Filter_XlsFiles,
                DefaultExt = ".xlsx",
                FilterIndex = 1
            };

            bool? dr = false;
            if (!IsAutoOpenExportedExcelFile)
            {
                dr = sfd.ShowDialog();
            }
            HandlerManager handlerManager = new HandlerManager();
            handlerManager.HandlerFinishedEvent += this.handlerManager_HandlerFinishedEvent;
            // Unlike the XLSX path, no file name or theme options are prepared here; only the
            // options, the auto-open flag and the dialog result are passed.
            handlerManager.CallInteropXLSXHandler(_exportOptions, IsAutoOpenExportedExcelFile, sfd, dr);
        }
    }
}
