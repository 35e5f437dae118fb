/*
 * Shows an image taken from an assembly's manifest resources, but only once both the resource path
 * and a type from that assembly are set. Both bindable properties share one change callback,
 * SourcePropertyChanged. It rebuilds Source from the current pair each time either one changes, so
 * the order in which XAML or bindings set them does not matter. Until both are present, the image
 * is blank.
 */
using System;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
    /// <summary>
    /// Image taken from an embedded resource. The resource path is resolved against the assembly of
    /// ResolvingLibraryType.
    /// </summary>
    public class EmbeddedResourceImage : Image
    {
        #region Constructors

        public EmbeddedResourceImage()
        {
            
        }

        #endregion

        #region Public Properties

        public string EmbeddedResourcePath
        {
            get
            {
                return (string)GetValue(EmbeddedResourcePathProperty);
            }
            set
            {
                // Paths that differ only in case count as equal here. The resource lookup itself
                // still uses the stored text as written.
                if (string.Equals(EmbeddedResourcePath, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                SetValue(EmbeddedResourcePathProperty, value);
                OnPropertyChanged(nameof(EmbeddedResourcePath));
            }
        }

        public Type ResolvingLibraryType
        {
            get
            {
                return (Type)GetValue(ResolvingLibraryTypeProperty);
            }
            set
            {
                // Object.Equals on Type, so assigning the same type again does nothing.
                if (Equals(ResolvingLibraryType, value))
                {
                    return;
                }

                SetValue(ResolvingLibraryTypeProperty, value);
                OnPropertyChanged(nameof(ResolvingLibraryType));
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// The callback ignores oldvalue and newvalue and reads both properties from the control,
        /// because either property may be the one that changed.
        /// </summary>
        private static void SourcePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is EmbeddedResourceImage embeddedResourceImage))
            {
                return;
            }

            // A null type or a null or empty path clears Source. For example, setting only the
            // path leaves the image blank until the type is assigned.
            if (string.IsNullOrEmpty(embeddedResourceImage?.EmbeddedResourcePath) || embeddedResourceImage.ResolvingLibraryType == null)
            {
                embeddedResourceImage.Source = null;
                return;
            }

            // FromResource searches the assembly that contains ResolvingLibraryType, so the path
            // must be a full manifest resource name inside that assembly.
            embeddedResourceImage.Source = ImageSource.FromResource(embeddedResourceImage.EmbeddedResourcePath, embeddedResourceImage.ResolvingLibraryType);
        }
        #endregion

        #region Variables

        public static readonly BindableProperty EmbeddedResourcePathProperty = BindableProperty.Create(nameof(EmbeddedResourcePath), typeof(string), typeof(EmbeddedResourceImage), null, BindingMode.OneWay, null, SourcePropertyChanged);
        /// <summary>
        /// This shares SourcePropertyChanged with the path property, so setting the type alone can
        /// also trigger loading.
        /// </summary>
        public static readonly BindableProperty ResolvingLibraryTypeProperty = BindableProperty.Create(nameof(ResolvingLibraryType), typeof(Type), typeof(EmbeddedResourceImage), null, BindingMode.OneWay, null, SourcePropertyChanged);


        #endregion
    }
}
