/*
 * Gives typed access to pivot editor services. Each property read asks the wrapped provider again,
 * and nothing is cached. A default-constructed instance has no provider, so reading either
 * property throws.
 */
using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public struct PivotEditorServices
    {
        private readonly IServiceProvider _serviceProvider;

        public PivotEditorServices(IServiceProvider serviceProvider)
            : this()
        {
            _serviceProvider = serviceProvider;
        }

        public IPivotEditorOptions PivotEditorOptions
        {
            get {
                // Returns null when the type is not registered. The default provider from
                // AsPivotEditorService, for example, has options but no style manager.
                return _serviceProvider.GetServiceExt<IPivotEditorOptions>();
            }
        }

        public IPivotEditorGridStyleManager StyleManager
        {
            get { return _serviceProvider.GetServiceExt<IPivotEditorGridStyleManager>(); }
        }

    }
}
