using System.IO;
using System.Threading.Tasks;

namespace Evrovel.Framework
{
    /// <summary>
    /// Lets the user pick a photo; a cancel gives null.
    /// </summary>
    public interface IPhotoPickerService
    {
        Task<Stream> GetImageStreamAsync();
    }
}
