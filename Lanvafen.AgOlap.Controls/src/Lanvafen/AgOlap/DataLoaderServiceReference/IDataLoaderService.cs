namespace Lanvafen.AgOlap.DataLoaderServiceReference {
    using System;
    
    
	[System.ServiceModel.ServiceContractAttribute(ConfigurationName="DataLoaderServiceReference.IDataLoaderService")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	public interface IDataLoaderService {
		
		[System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IDataLoaderService/PerformOlapServiceAction", ReplyAction="http://tempuri.org/IDataLoaderService/PerformOlapServiceActionResponse")]
		System.IAsyncResult BeginPerformOlapServiceAction(string schemaType, string schema, System.AsyncCallback callback, object asyncState);
		
		string EndPerformOlapServiceAction(System.IAsyncResult result);
		
		[System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IDataLoaderService/DownloadFile", ReplyAction="http://tempuri.org/IDataLoaderService/DownloadFileResponse")]
		System.IAsyncResult BeginDownloadFile(string guid, System.AsyncCallback callback, object asyncState);
		
		byte[] EndDownloadFile(System.IAsyncResult result);
	}
}
