/*
 * Posts export data to server handlers under ServiceManager.BaseAddress. When the answer arrives,
 * it either writes the returned bytes through a save dialog or downloads the exported file again
 * and opens it locally. Each Call method stores its options in instance fields, builds a handler
 * URL that carries the file name, writes the POST body in the request-stream callback and passes
 * the response to a handler-specific callback. Those callbacks may run off the UI thread, so they
 * queue the file save, message boxes and HandlerFinishedEvent on the application dispatcher. All
 * requests share one cookie container. The callbacks read the shared fields only when the answer
 * comes, so they see the values of the most recent call.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using System.Windows.Controls;
using Lanvafen.AgOlap.Services;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.AgOlap.Managers
{
    public class HandlerManager
    {
        /// <summary>
        /// Optional report part of CommonPrefix; null or empty leaves it out.
        /// </summary>
        public static string PrefixReportExportedFileName { get; set; }

        /// <summary>
        /// Optional tab part of CommonPrefix, placed after the report part.
        /// </summary>
        public static string PrefixTabExportedFileName { get; set; }

        /// <summary>
        /// Joins the non-empty prefixes, each followed by an underscore. Report "Sales" with tab
        /// "Q1" gives "Sales_Q1_", tab "Q1" alone gives "Q1_", and neither gives an empty string.
        /// It is put in front of every default export file name.
        /// </summary>
        public static string CommonPrefix
        {
            get
            {
                string prefix = string.Empty;
                if (!string.IsNullOrEmpty(PrefixReportExportedFileName))
                    prefix += PrefixReportExportedFileName + "_";
                if (!string.IsNullOrEmpty(PrefixTabExportedFileName))
                    prefix += PrefixTabExportedFileName + "_";
                return prefix;
            }
        }

        /// <summary>
        /// Each Call method sets these fields and the response callbacks read them when the answer
        /// arrives, so they hold the latest call's choices.
        /// </summary>
        private bool IsAutoOpenExportedExcelFile = false;
        private SaveFileDialog XLSXSaveFileDialog;
        /// <summary>
        /// Only true makes a callback write the answer into the dialog's file; false and null skip
        /// saving.
        /// </summary>
        private bool? SaveClicked;
        /// <summary>
        /// Sent as the fileName query value and reused by NavigateExportedFileUri; the XLSX
        /// callbacks replace it with the dialog's SafeFileName.
        /// </summary>
        private String ExportedFileName;

        /// <summary>
        /// The cookies of this manager's requests: a handler keeps its file by a cookie that its
        /// POST sets, and the follow-up GET that opens the file sends it back.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        /// <summary>
        /// Raised on the UI thread when a round trip ends, including failed requests. The save path
        /// and the auto-open path each raise it, so a listener can see it twice for one export.
        /// </summary>
        public event EventHandler HandlerFinishedEvent;

        protected virtual void OnHandlerFinishedEvent()
        {
            // Copying the delegate first keeps an unsubscribe on another thread from emptying it
            // between the null check and the call.
            var eh = HandlerFinishedEvent;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        /// <summary>
        /// Posts raw bytes to AutoOpenFileHandler. With no name given, the file is called
        /// CommonPrefix plus PivotTableToXML.xml, for example "Sales_PivotTableToXML.xml".
        /// </summary>
        public void CallAutoOpenFileHandler(byte[] info, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                ExportedFileName =( CommonPrefix + "PivotTableToXML.xml");
            else
                ExportedFileName = fileName;

            string strUrl = ServiceManager.BaseAddress + "AutoOpenFileHandler.ashx";

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(strUrl + "?fileName=" +ExportedFileName));
            // This POST's cookie lands in the shared container, and the later GET in OpenFile
            // sends it back.
            request.CookieContainer = _cookies;

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            // The request is passed as AsyncState so the callback can end the stream and start the
            // response on the same object.
            request.BeginGetRequestStream((asyncResult) =>
            {
                HttpWebRequest webrequest = (HttpWebRequest)asyncResult.AsyncState;
                Stream postStream = webrequest.EndGetRequestStream(asyncResult);

                // A null info posts an empty body and does not fail.
                if (info != null)
                    postStream.Write(info, 0, info.Length);

                // Closing the stream finishes the body before the response is requested.
                postStream.Close();
                // The callback only closes the answer (its cookie is kept), raises the event and
                // opens the file.
                webrequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackAutoOpenFileHandler), webrequest);
            }, request);
        }

        /// <summary>
        /// Ends the request's answer. An error status or a lost connection raises the finished event on the UI thread
        /// instead and gives null.
        /// </summary>
        private HttpWebResponse EndGetResponse(HttpWebRequest request, IAsyncResult asynchronousResult)
        {
            try
            {
                // Throws WebException for error statuses and network failures; any other exception
                // is not caught here.
                return (HttpWebResponse)request.EndGetResponse(asynchronousResult);
            }
            catch (WebException)
            {
                // The event is queued on the dispatcher because this runs off the UI thread;
                // callers treat null as already handled and just return.
                Application.Current.Dispatcher.BeginInvoke(() => OnHandlerFinishedEvent());
                return null;
            }
        }

        private void GetResponseCallbackAutoOpenFileHandler(IAsyncResult asynchronousResult)
        {
            var response = EndGetResponse((HttpWebRequest)asynchronousResult.AsyncState, asynchronousResult);
            if (response == null)
                return;
            response.Close();
            // The finished event and the file's opening are marshalled to the UI thread.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                OnHandlerFinishedEvent();

                string path = ServiceManager.BaseAddress + "AutoOpenFileHandler.ashx";


                // The query carries only a fresh GUID, which makes each URL distinct; the file
                // itself is identified by the cookie.
                OpenFile(new Uri(path + "?id=" + Guid.NewGuid()));

            });
        }

        /// <summary>
        /// Handler of the latest export call. NavigateExportedFileUri builds the download URL from
        /// it, so it has to name the handler that produced the file.
        /// </summary>
        private string _handlerName = "ExportXLSXHandler.ashx";

        /// <summary>
        /// Stores the dialog, the save choice and the auto-open flag for the callback, then posts
        /// the serialized ExportOptions. When no name is given, the default is CommonPrefix plus
        /// PivotTableToExcel.xlsx.
        /// </summary>
        public void CallExportXLSXHandler(string fileName, ExportOptions exportOptions, bool IsAutoOpen, SaveFileDialog saveFileDialog, bool? saveClicked, string handlerName = "ExportXLSXHandler.ashx")
        {
            _handlerName = handlerName;
            IsAutoOpenExportedExcelFile = IsAutoOpen;
            XLSXSaveFileDialog = saveFileDialog;
            SaveClicked = saveClicked;

            if (string.IsNullOrEmpty(fileName))
                ExportedFileName = CommonPrefix + "PivotTableToExcel.xlsx";
            else
                ExportedFileName = fileName;

            // An empty query returns after the fields are set but before any request is made, so
            // no callback runs and HandlerFinishedEvent is not raised.
            if (string.IsNullOrEmpty(exportOptions.Query))
                return;

            string strUrl = ServiceManager.BaseAddress + _handlerName;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(strUrl + "?fileName=" + ExportedFileName));
            request.CookieContainer = _cookies;

            // The options are sent as UTF-8 XML; GetBytes writes no byte-order mark, because the
            // constructor flag only affects GetPreamble.
            string strExportOptions = XmlSerializationUtility.Obj2XmlStr(exportOptions);
            UTF8Encoding encoding = new UTF8Encoding(true);
            byte[] info = encoding.GetBytes(strExportOptions);

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.BeginGetRequestStream((asyncResult) =>
            {
                HttpWebRequest webrequest = (HttpWebRequest)asyncResult.AsyncState;
                Stream postStream = webrequest.EndGetRequestStream(asyncResult);

                if (info != null)
                    postStream.Write(info, 0, info.Length);

                postStream.Close();

                // The callback is chosen by the parameter, not the field; only the interop
                // handler's answer is checked for text markers.
                if (handlerName == "ExportInteropHandler.ashx")
                    webrequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackExportInteropHandler), webrequest);
                else
                    webrequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackExportXLSXHandler), webrequest);
            }, request);
        }

        public void CallInteropXLSXHandler(ExportOptions exportOptions, bool isAutoOpen, SaveFileDialog saveFileDialog, bool? saveClicked)
        {
            // Reuses the XLSX export path with a fixed layout file name and the interop handler,
            // so the answer goes to GetResponseCallbackExportInteropHandler.
            CallExportXLSXHandler(CommonPrefix + "PivotTableLayout.xlsx", exportOptions, isAutoOpen, saveFileDialog, saveClicked, "ExportInteropHandler.ashx");
        }

        public void CallDrillThroughHandler(DrillThroughWrapper drillThroughWrapper,
            bool isAutoOpen, SaveFileDialog saveFileDialog, bool? saveClicked)
        {
            // The drill-through and data-table exports set the handler and file name themselves
            // and always use the XLSX callback.
            _handlerName = "ExportDrillThroughHandler.ashx";
            IsAutoOpenExportedExcelFile = isAutoOpen;
            XLSXSaveFileDialog = saveFileDialog;
            SaveClicked = saveClicked;
            ExportedFileName =  CommonPrefix + "DrillThroughTable.xlsx";

            string strUrl = ServiceManager.BaseAddress + _handlerName;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(strUrl + "?fileName=" + ExportedFileName));
            request.CookieContainer = _cookies;

            string strQuery = XmlSerializationUtility.Obj2XmlStr(drillThroughWrapper);

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.BeginGetRequestStream((asyncResult) =>
            {
                HttpWebRequest webrequest = (HttpWebRequest)asyncResult.AsyncState;
                Stream postStream = webrequest.EndGetRequestStream(asyncResult);

                if (!string.IsNullOrEmpty(strQuery))
                {
                    // The XML is compressed before posting; an empty serialization posts an empty
                    // body.
                    byte[]data = Lanvafen.ZipLib.ZipCompressor.Compress(strQuery);
                    postStream.Write(data, 0, data.Length);
                }

                postStream.Close();

                webrequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackExportXLSXHandler), webrequest);

            }, request);
        }

        public void CallDataTableWrapperHandler(DataTableWrapper dataTableWrapper,
            bool isAutoOpen, SaveFileDialog saveFileDialog, bool? saveClicked)
        {
            _handlerName = "ExportDataTableWrapperHandler.ashx";
            IsAutoOpenExportedExcelFile = isAutoOpen;
            XLSXSaveFileDialog = saveFileDialog;
            SaveClicked = saveClicked;
            ExportedFileName = CommonPrefix + "DataGrid.xlsx";

            string strUrl = ServiceManager.BaseAddress + _handlerName;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(strUrl + "?fileName=" + ExportedFileName));
            request.CookieContainer = _cookies;

            // Same body format as the drill-through export: the wrapper's XML, compressed in the
            // callback.
            string strQuery = XmlSerializationUtility.Obj2XmlStr(dataTableWrapper);

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            request.BeginGetRequestStream((asyncResult) =>
            {
                HttpWebRequest webrequest = (HttpWebRequest)asyncResult.AsyncState;
                Stream postStream = webrequest.EndGetRequestStream(asyncResult);

                if (!string.IsNullOrEmpty(strQuery))
                {
                    byte[] data = Lanvafen.ZipLib.ZipCompressor.Compress(strQuery);
                    postStream.Write(data, 0, data.Length);
                }

                postStream.Close();

                webrequest.BeginGetResponse(new AsyncCallback(GetResponseCallbackExportXLSXHandler), webrequest);

            }, request);
        }

        /// <summary>
        /// Handles answers from the XLSX, drill-through and data-table handlers. It saves the body
        /// to the dialog's file when the user chose to save, and with auto-open it downloads the
        /// file again and opens it.
        /// </summary>
        private void GetResponseCallbackExportXLSXHandler(IAsyncResult asynchronousResult)
        {
            // A state that is not a request skips the save and goes straight to the auto-open
            // branch.
            var request = asynchronousResult.AsyncState as HttpWebRequest;
            HttpWebResponse response = null;
            if (request != null)
            {
                response = EndGetResponse(request, asynchronousResult);
                if (response == null)
                    return;
            }
            if (response != null)
            {
                // Reading, saving and the name change are queued ahead of the auto-open work
                // below, so NavigateExportedFileUri sees the dialog's SafeFileName.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    Stream stream = ReadBody(response);
                    byte[] binaryData = new byte[stream.Length];
                    // ReadBody returns a MemoryStream, so a single Read copies the whole body into
                    // the array.
                    int bytesLength = (int)stream.Length;
                    stream.Read(binaryData, 0, bytesLength);
                    stream.Close();

                    if (SaveClicked == true)
                    {
                        // The dialog's OpenFile opens the chosen file for writing, and the using
                        // block closes it before the event is raised.
                        using (Stream saveStream = XLSXSaveFileDialog.OpenFile())
                        {
                            saveStream.Write(binaryData, 0, binaryData.Length);
                        }
                        OnHandlerFinishedEvent();
                    }

                    // SafeFileName is the chosen name without its folder, and it replaces the
                    // request's name in the auto-open URL.
                    ExportedFileName = XLSXSaveFileDialog.SafeFileName;
                });
            }

            // Auto-open raises the finished event and opens the handler's file, asked for with the
            // file name.
            if (IsAutoOpenExportedExcelFile)
            {
                // This check runs on the callback thread before the queued UI work, so the
                // fallback applies only when no name was ever set.
                if (string.IsNullOrEmpty(ExportedFileName))
                    ExportedFileName = CommonPrefix + "PivotTableToExcel.xlsx";
                // Queued after the save lambda, so the dispatcher runs the save first.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    OnHandlerFinishedEvent();
                    NavigateExportedFileUri();
                });
            }
        }

        /// <summary>
        /// Works like the XLSX callback, but the body may be one of two plain-text markers instead
        /// of a workbook. A marker shows a message, raises the event and stops auto-open.
        /// </summary>
        private void GetResponseCallbackExportInteropHandler(IAsyncResult asynchronousResult)
        {
            bool ISError = false;
            var request = asynchronousResult.AsyncState as HttpWebRequest;
            HttpWebResponse response = null;
            if (request != null)
            {
                response = EndGetResponse(request, asynchronousResult);
                if (response == null)
                    return;
            }
            if (response != null)
            {
                // Here the body is read off the UI thread, and an empty body returns without
                // raising HandlerFinishedEvent.
                Stream body = ReadBody(response);
                if (body.Length == 0)
                    return;

                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    Stream stream = body;
                    byte[] binaryData = new byte[stream.Length];
                    int bytesLength = (int)stream.Length;
                    stream.Read(binaryData, 0, bytesLength);
                    stream.Close();

                    // The length is compared before decoding, so workbooks are never turned into
                    // text; only a body of exactly the marker's length is decoded and compared
                    // ordinally.
                    if (bytesLength == "ISExistExportService=False".Length)
                    {
                        string message = Encoding.UTF8.GetString(binaryData, 0, bytesLength);
                        if (String.Compare(message, "ISExistExportService=False", StringComparison.Ordinal) == 0)
                        {
                            ISError = true;
                            MessageBox.Show(Lanvafen.Olap.Core.Localization.LanvafenDesktopService_NotRunning,
                                                        Lanvafen.Olap.Core.Localization.LanvafenDesktopService_ExcelExport,
                                                        MessageBoxButton.OK);
                            OnHandlerFinishedEvent();
                        }
                    }
                    if (bytesLength == "ISLayoutCreated=False".Length)
                    {
                        string message = Encoding.UTF8.GetString(binaryData, 0, bytesLength);
                        if (String.Compare(message, "ISLayoutCreated=False", StringComparison.Ordinal) == 0)
                        {
                            ISError = true;
                            MessageBox.Show(Lanvafen.Olap.Core.Localization.LanvafenDesktopService_ExcelLayoutNotCreated,
                                                        Lanvafen.Olap.Core.Localization.LanvafenDesktopService_ExcelExport,
                                                        MessageBoxButton.OK);
                            OnHandlerFinishedEvent();
                        }
                    }

                    // Runs whether or not a marker was found; only the auto-open step below looks
                    // at ISError.
                    if (SaveClicked == true)
                    {

                        using (Stream saveStream = XLSXSaveFileDialog.OpenFile())
                        {
                            saveStream.Write(binaryData, 0, binaryData.Length);
                        }
                        OnHandlerFinishedEvent();
                    }

                    ExportedFileName = XLSXSaveFileDialog.SafeFileName;

                    // ISError is captured by this lambda, so a marker found above stops the
                    // download and the opening.
                    if (!ISError && IsAutoOpenExportedExcelFile)
                    {
                        if (string.IsNullOrEmpty(ExportedFileName))
                            ExportedFileName = CommonPrefix + "PivotTableLayout.xlsx";
                        // Queued from inside a dispatcher call, so it runs after the current call
                        // finishes.
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            OnHandlerFinishedEvent();
                            NavigateExportedFileUri();
                        });
                    }

                });
            }
        }

        /// <summary>
        /// Builds the handler URL from the current ExportedFileName and a new GUID, for example
        /// "...ExportXLSXHandler.ashx?fileName=Sales_PivotTableToExcel.xlsx&amp;id=" followed by
        /// the GUID, so repeated exports never share a URL.
        /// </summary>
        private void NavigateExportedFileUri()
        {
            string path = ServiceManager.BaseAddress + _handlerName;
            Uri uri = new Uri(path + "?fileName=" + ExportedFileName + "&id=" + Guid.NewGuid());
            OpenFile(uri);
        }

        /// <summary>
        /// The answer's body in memory. Silverlight buffered it, so the callbacks read its Length,
        /// which the network stream of .NET does not support.
        /// </summary>
        private static Stream ReadBody(WebResponse response)
        {
            // Copies the whole answer into memory and rewinds it so that callers read from the
            // start.
            var body = new MemoryStream();
            using (Stream stream = response.GetResponseStream())
            {
                stream.CopyTo(body);
            }
            body.Position = 0;
            return body;
        }

        /// <summary>
        /// Gets the handler's file again with the cookie that its POST set (a browser, which the
        /// Silverlight page navigated, does not have it here), saves it under the answer's
        /// attachment name in a new folder of the temporary folder and opens it with its program.
        /// </summary>
        private void OpenFile(Uri uri)
        {
            // Runs synchronously, and both callers invoke it from dispatcher calls, so the UI
            // thread waits for the download.
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = _cookies;
            using (WebResponse response = request.GetResponse())
            {
                // A new folder named by a GUID for each open keeps two downloads with the same
                // attachment name from overwriting each other.
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                // The saved name comes from the answer's Content-Disposition header, not from the
                // request URL.
                string path = Path.Combine(folder, new ContentDisposition(response.Headers["Content-Disposition"]).FileName);
                using (Stream file = File.Create(path))
                {
                    // The file is closed before Process.Start, so the program that opens it finds
                    // it fully written.
                    response.GetResponseStream().CopyTo(file);
                }
                Process.Start(path);
            }
        }
    }
}
