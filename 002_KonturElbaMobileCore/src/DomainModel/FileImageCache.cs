/*
 * Stored row in the FileImageCache table that records a file id, a hash, a page count and a list
 * of file names. The names are kept as serialized text in FilesNamesValue, which the FilesNames
 * property converts on each access.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using System;

    using Business.KdrLines;

    using Serialization;

    using Storage;

    [Table("FileImageCache")]
    public class FileImageCache : OrganizationEntity
    {
        public Guid FileId { get; set; }

        public string Hash { get; set; }

        public int PageCount { get; set; }

        /// <summary>
        /// An empty stored value is first replaced by a serialized empty array, so the getter never
        /// deserializes empty text; changes persist only by assigning through the setter.
        /// </summary>
        [Ignore]
        public string[] FilesNames
        {
            get
            {
                if (String.IsNullOrEmpty(this.FilesNamesValue))
                {
                    this.FilesNamesValue = JsonSerializer.SerializeToString(new string[] { });
                }

                return JsonSerializer.Deserialize<string[]>(this.FilesNamesValue);
            }

            set
            {
                this.FilesNamesValue = JsonSerializer.SerializeToString(value);
            }
        }

        public string FilesNamesValue { get; set; }
    }
}
