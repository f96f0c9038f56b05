internal class ProductInfo
{
	public const string AssemblyProduct = "Lanvafen.UILibrary.Olap";

	public const string AssemblyCopyright = "Copyright (C) 2014 Lanlerex Corporation ZAO";

	public const string AssemblyTrademark = "Lanvafen";

	public const string AssemblyCompany = "Lanlerex";

	public const string AssemblyFileVersion = "3.1.741.0";

	public const string AssemblyVersion = "3.1.0.0";

	/// <summary>
	/// Repeats the first two parts of AssemblyVersion, so update both together.
	/// </summary>
	public const string MajorMinorVersion = "3.1";

	public const string SpecificBuildNumber = "";
	public ProductInfo() {}
}
