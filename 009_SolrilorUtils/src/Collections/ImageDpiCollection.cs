/*
 * Keeps images together with the DPI each was made for, and picks the one best suited to a
 * requested DPI. Every lookup funnels into FindNearestDpiImage with a name and a DPI. That method
 * filters the descriptions by name, orders them by DPI and takes the first at or above the
 * request. The overloads without a DPI use DIP.ScreenDpi, and Dispose disposes the images the
 * descriptions hold.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Solrilor.Utils.GDI;

namespace Solrilor.Utils.Collections
{
    [Serializable()]
    public class ImageDpiCollection : CollectionWithEvents<ImageDpiDescription>, IDisposable
    {
        public ImageDpiCollection()
        {
        }

        /// <summary>
        /// Returns the description nearest to DIP.ScreenDpi among those with this name, compared
        /// without case. It is null when no description matches.
        /// </summary>
        public ImageDpiDescription this[string name]
        {
            get
            {
                ImageDpiDescription inner;
                FindNearestDpiImage(name, DIP.ScreenDpi, out inner);

                return inner;
            }
        }

        /// <summary>
        /// The descriptions stay in the collection afterwards, still holding their now disposed
        /// images.
        /// </summary>
        public void Dispose()
        {
            foreach (ImageDpiDescription description in List)
            {
                if (description.Image != null)
                {
                    description.Image.Dispose();
                }
            }
        }

        public void Add(string imageName, float dpi, Image image)
        {
            ImageDpiDescription desc = new ImageDpiDescription();
            desc.ImageName = imageName;
            desc.Dpi = dpi;
            desc.Image = image;

            Add(desc);
        }

        public Image FindNearestDpiImage()
        {
            float innerDpi;
            return FindNearestDpiImage(out innerDpi);
        }

        public Image FindNearestDpiImage(out float imageDpi)
        {
            return FindNearestDpiImage(DIP.ScreenDpi, out imageDpi);
        }

        /// <summary>
        /// imageDpi stays 96 when no description is found, else it is the DPI of the one chosen.
        /// </summary>
        public Image FindNearestDpiImage(float dpi, out float imageDpi)
        {
            imageDpi = 96f;
            ImageDpiDescription innerImage;

            Image image = FindNearestDpiImage(dpi, out innerImage);

            if (innerImage != null)
            {
                imageDpi = innerImage.Dpi;
            }

            return image;
        }

        public Image FindNearestDpiImage(float dpi, out ImageDpiDescription imageDesc)
        {
            return FindNearestDpiImage(null, dpi, out imageDesc);
        }

        /// <summary>
        /// A null or empty name takes every description, whatever its name.
        /// </summary>
        public Image FindNearestDpiImage(string name, float dpi, out ImageDpiDescription imageDesc)
        {
            System.Collections.Generic.List<ImageDpiDescription> tempDescList = new System.Collections.Generic.List<ImageDpiDescription>();
            foreach (ImageDpiDescription idd in List)
            {
                if (string.IsNullOrEmpty(name))
                {
                    tempDescList.Add(idd);
                }
                else
                {
                    if (name.Equals(idd.ImageName, StringComparison.OrdinalIgnoreCase))
                    {
                        tempDescList.Add(idd);
                    }
                }
            }

            // Ascending DPI order lets the loop below stop at the smallest DPI that is at least
            // the request.
            tempDescList.Sort(delegate (ImageDpiDescription item1, ImageDpiDescription item2)
                             {
                                 return item1.Dpi.CompareTo(item2.Dpi);
                             });

            imageDesc = null;
            // Example with DPIs 96, 144 and 192: a request of 120 stops at 144 and a request of 96
            // stops at 96. A request of 240 finds no match, so the last and largest, 192, remains.
            // Equal DPIs keep no set order, as List.Sort is not stable.
            foreach (ImageDpiDescription tempDesc in tempDescList)
            {
                imageDesc = tempDesc;
                if (tempDesc.Dpi >= dpi)
                {
                    break;
                }
            }

            if (imageDesc == null)
            {
                return null;
            }

            return imageDesc.Image;
        }
    }

    [Serializable()]
    public class ImageDpiDescription
    {
        private float _dpi = 96f;
        private string _name;
        private Image _image;

        [BrowsableAttribute(true)]
        public string ImageName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        [BrowsableAttribute(true)]
        [DefaultValue(96f)]
        public float Dpi
        {
            get
            {
                return _dpi;
            }
            set
            {
                _dpi = value;
            }
        }

        [BrowsableAttribute(true)]
        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// Joins the name and DPI with an underscore; for example a name "open" at 144 gives
        /// "open_144".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}_{1}", ImageName, Dpi);
        }
    }
}
