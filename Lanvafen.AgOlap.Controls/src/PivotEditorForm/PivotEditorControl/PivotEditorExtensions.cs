using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public static class PivotEditorExtensions
    {
        /// <summary>
        /// Shared by every caller that passes null, so option changes made through it are seen by
        /// all of them.
        /// </summary>
        private static readonly PivotEditorServiceProvider DefaultServiceProvider;

        /// <summary>
        /// Initializes the <see cref="PivotEditorExtensions"/> class.
        /// </summary>
        static PivotEditorExtensions()
        {
            DefaultServiceProvider = new PivotEditorServiceProvider();
            // Only options are registered here, so StyleManager resolves to null through the
            // default provider.
            DefaultServiceProvider.RegisterService<IPivotEditorOptions>(new PivotEditorOptions());
        }

        /// <summary>
        /// Ases the pivot editor service.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>PivotEditorServices.</returns>
        public static PivotEditorServices AsPivotEditorService(this IServiceProvider serviceProvider)
        {
            return new PivotEditorServices(serviceProvider ?? DefaultServiceProvider);
        }
    }
}
