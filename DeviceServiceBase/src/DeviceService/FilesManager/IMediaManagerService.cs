/*
 * Declares media queries on a device by handle. The calls return total music or video sizes as
 * long, or lists of MediaInfoWrapper records for music, video or media. Loading progress is
 * reported through LoadMediaProgressEvent.
 */
using System;
using System.Collections.Generic;

namespace DeviceService.FilesManager
{
    public class MediaInfoWrapper
    {
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Title { get; set; }
        public string Path { get; set; }
        public string Filetype { get; set; }
        public string Extend { get; set; }
        /// <summary>
        /// A bare int; no values are mapped to it here, so its meaning comes from the
        /// implementation.
        /// </summary>
        public int MediaType { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Timelen is an int, and no unit is fixed for it in this type.
        /// </summary>
        public int Timelen { get; set; }
        public long ID { get; set; }
        public int PlayListPos { get; set; }
        public int TractListPos { get; set; }
    }

    /// <summary>
    /// Value is a double, unlike the long Size; no scale is fixed for it.
    /// </summary>
    public class LoadMediaProgressEventArgs : EventArgs
    {
        public double Value { get; set; }
        public long Size { get; set; }
        public string File { get; set; }
    }

    public delegate void LoadMediaProgressEventHandler(object sender, LoadMediaProgressEventArgs args);

    public interface IMediaManagerService
    {
        event LoadMediaProgressEventHandler LoadMediaProgressEvent;
        long GetMusicFileTotalSize(int deviceHandle);

        long GetVideoFileTotalSize(int deviceHandle);

        List<MediaInfoWrapper> GetMusic(int deviceHandle);

        List<MediaInfoWrapper> GetVideo(int deviceHandle);

        List<MediaInfoWrapper> GetMedia(int deviceHandle);
    }

}
