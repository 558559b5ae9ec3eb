/*
 * Declares photo access on a device. Albums and photos are listed by handle, deleted singly or in
 * bulk, backed up to a local path and compressed. PhotoAlbumWrapper groups PhotoInfoWrapper
 * records, and both carry an AlbumUUID. Each photo also holds its album type, format and local or
 * cloud location. LoadPhotosProgressEvent reports each photo with loadSize and totalSize, so
 * subscribers can work out how far loading has got.
 */
using System;
using System.Collections.Generic;

namespace DeviceService.FilesManager
{
    /// <summary>
    /// Members have no explicit values, so UnKnown is 0 and is the default for an unset PhotoAlbum.
    /// Inserting a member shifts every later number.
    /// </summary>
    public enum PhotoAlbumType
    {
        UnKnown,
        CameraRollDomain,
        PhotoLibrary,
        BurstsDomain,
        RecentlyDeleted,
        CustomizAlbum,
        VideosDomain,
        SelfiesDomain,
        PanoramasDomain,
        ScreenshotsDomain,
        FavoritesDomain,
        PhotoCloudSharing,
    }

    public enum PhotoFormatType
    {
        /// <summary>
        /// UNIFORM_TYPE_NULL is 0, so a new PhotoInfoWrapper starts with this format.
        /// </summary>
        UNIFORM_TYPE_NULL,
        UNIFORM_TYPE_JPG,
        UNIFORM_TYPE_PNG,
        UNIFORM_TYPE_GIF,
        UNIFORM_TYPE_MP4,
        UNIFORM_TYPE_MOV,
        UNIFORM_TYPE_OTHER
    }

    public enum PhotoLocationType
    {
        UnKnownPhoto,
        LocalPhoto,
        iCloudPhoto
    }

    public class PhotoInfoWrapper
    {

        public PhotoAlbumType PhotoAlbum { get; set; }
        public PhotoLocationType PhotoLocation { get; set; }
        public PhotoFormatType PhotoFormat { get; set; }
        public string AlbumUUID { get; set; }

        public int PhotoID { get; set; }
        public DateTime CreateTime { get; set; }

        public double Duration { get; set; }

        public string Path { get; set; }

        public bool Compressible { get; set; }

        public long ImageSize { get; set; }

        public long FileSize { get; set; }

        public long ThumbnailDataSize { get; set; }

        public byte[] ThumbnailData { get; set; }
    }

    public class PhotoAlbumWrapper
    {
        public PhotoAlbumType PhotoAlbum { get; set; }
        /// <summary>
        /// Count is a separate field and is not computed from PhotoList.
        /// </summary>
        public int Count { get; set; }
        public int AlbumID { get; set; }
        public string Name { get; set; }
        public string AlbumUUID { get; set; }
        public List<PhotoInfoWrapper> PhotoList { get; set; }
    }

    public class LoadPhotosProgressEventArgs : EventArgs
    {
        public PhotoInfoWrapper PhotoInfo { get; set; }
        /// <summary>
        /// loadSize divided by totalSize gives the fraction done: 25 of 100 is 25%. A totalSize of
        /// 0 must be guarded against before dividing.
        /// </summary>
        public long loadSize { get; set; }
        public long totalSize { get; set; }
    }
    public delegate void LoadPhotosProgressEventHandler(object sender, LoadPhotosProgressEventArgs args);
    public interface IPhotoManagerService
    {
        event LoadPhotosProgressEventHandler LoadPhotosProgressEvent;

        List<PhotoAlbumWrapper> GetPhotoAlbums(int deviceHandle);
        List<PhotoInfoWrapper> GetPhotos(int deviceHandle);
        int DeletePhoto(int deviceHandle, PhotoInfoWrapper photoInfo);
        int DeletePhotos(int deviceHandle, List<PhotoInfoWrapper> photoInfos);

        int BackupPhoto(int deviceHandle, PhotoInfoWrapper remotePhotoInfo, string local);

        FileDataWrapper GetPhotoCompressedData(int deviceHandle, PhotoInfoWrapper info);

        string CompressPhotoFile(int deviceHandle, string localPath);


    }
}
