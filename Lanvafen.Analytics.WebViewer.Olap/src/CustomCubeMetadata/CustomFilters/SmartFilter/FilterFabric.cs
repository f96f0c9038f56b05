using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
}
