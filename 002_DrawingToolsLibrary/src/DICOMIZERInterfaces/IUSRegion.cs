/*
 * An ultrasound region of an image, given by the viewer that reads it from the file.
 */
using System.Drawing;

namespace DICOMIZERInterfaces
{
    public interface IUSRegion
    {
        Rectangle RegionLocationValue { get; }
    }
}
