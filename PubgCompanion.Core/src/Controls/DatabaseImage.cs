/*
 * An Image whose picture is loaded by name from the image database repository instead of from a
 * URI or file. Setting DatabaseSource triggers DatabaseSourceChanged. That callback queries the
 * repository on a Task.Run thread, then posts the result back to the SynchronizationContext
 * captured when the control was created, where Source and the size requests are updated. Each
 * posted callback first checks that DatabaseSource still equals the name it loaded, so a slow
 * earlier lookup cannot overwrite a newer one. ResetImageSizeOnNull decides whether a missing
 * image also zeroes the requested size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
    public class DatabaseImage : Image
    {
        #region Constructors

        public DatabaseImage()
        {
            
        }

        #endregion

        #region Public Properties

        public bool ResetImageSizeOnNull
        {
            get
            {
                return _resetImageSizeOnNull;
            }
            set
            {
                if (_resetImageSizeOnNull == value)
                {
                    return;
                }

                _resetImageSizeOnNull = value;
                OnPropertyChanged(nameof(ResetImageSizeOnNull));
            }
        }

        public string DatabaseSource
        {
            get
            {
                return (string)GetValue(DatabaseSourceProperty);
            }
            set
            {
                // This guard runs only when the CLR setter is used. Bindings call SetValue
                // directly, and the changed callback still fires for them.
                if (string.Equals(DatabaseSource, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                SetValue(DatabaseSourceProperty, value);
                OnPropertyChanged(nameof(DatabaseSource));
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Because it is async void, this returns to the property system at once while the
        /// repository lookup runs on the thread pool.
        /// </summary>
        private static async void DatabaseSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            await Task.Run(() =>
            {
                var image = bindable as DatabaseImage;

                // The new value is captured as a string so the later staleness checks can compare
                // it with the current DatabaseSource.
                var targetSource = newvalue?.ToString();

                if (image != null)
                {
                    // Null, empty or whitespace-only names skip the repository and go straight to
                    // clearing the image.
                    if (!string.IsNullOrEmpty(targetSource?.Trim()))
                    {
                        // The stored Name must match exactly, case included, and only the first
                        // matching entry is used.
                        var imageData = Mvx.Resolve<IImageDatabaseRepository>().GetFirstMatchingDataEntry(e => e.Name == targetSource);

                        if (imageData?.Data != null)
                        {
                            // Source and the size requests are UI properties, so the work is
                            // marshalled back to the captured context instead of being set from
                            // the pool thread.
                            image._context.Post(c =>
                            {
                                // A newer source replaced this one while it loaded.
                                if (image.DatabaseSource != targetSource)
                                    return;

                                // The factory builds a new MemoryStream over the same byte array
                                // each time the source is opened.
                                image.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageData.Data));

                                // Only unset sizes are filled in. The default request of -1, or 0,
                                // takes the stored height (for example 128), while an explicit
                                // request such as 40 is kept.
                                if (image.HeightRequest <= 0)
                                {
                                    image.HeightRequest = imageData.Height;
                                }

                                if (image.WidthRequest <= 0)
                                {
                                    image.WidthRequest = imageData.Width;
                                }
                            }, null);
                        }
                        else
                        {
                            image._context.Post(c =>
                            {
                                // A newer source replaced this one while it loaded.
                                if (image.DatabaseSource != targetSource)
                                    return;

                                // This branch covers a name with no repository entry, or an entry
                                // whose Data is null.
                                image.Source = null;

                                if (image.ResetImageSizeOnNull)
                                {
                                    image.HeightRequest = 0;
                                    image.WidthRequest = 0;
                                }
                            }, null);
                        }
                    }
                    else
                    {
                        // This branch covers an empty or blank name; it clears the image the same
                        // way as a failed lookup.
                        image._context.Post(c =>
                        {
                            // A newer source replaced this one while it loaded.
                            if (image.DatabaseSource != targetSource)
                                return;

                            image.Source = null;

                            if (image.ResetImageSizeOnNull)
                            {
                                image.HeightRequest = 0;
                                image.WidthRequest = 0;
                            }
                        }, null);
                    }
                }
            });
        }
        #endregion

        #region Variables

        /// <summary>
        /// This defaults to false, which means a missing image keeps whatever size requests the
        /// control already had.
        /// </summary>
        private bool _resetImageSizeOnNull;

        /// <summary>
        /// The property defaults to null and binds one way. DatabaseSourceChanged is the only path
        /// that loads an image.
        /// </summary>
        public static readonly BindableProperty DatabaseSourceProperty = BindableProperty.Create(nameof(DatabaseSource), typeof(string), typeof(DatabaseImage), null, BindingMode.OneWay, null, DatabaseSourceChanged);

        /// <summary>
        /// The context is captured per instance at construction. If no context is current there,
        /// the plain SynchronizationContext's Post runs callbacks on the thread pool.
        /// </summary>
        readonly SynchronizationContext _context = SynchronizationContext.Current ?? new SynchronizationContext();

        #endregion
    }
}
