/*
 * Declares remote file operations on a device, each taking the device handle and a remote path.
 * FileInfoWrapper forms a tree through Parent and Children, FileDataWrapper carries file contents,
 * and the mutating calls return an int status.
 */
using System.Collections.Generic;

namespace DeviceService.FilesManager
{
    public class FileInfoWrapper
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Times are plain strings, so this type enforces no format.
        /// </summary>
        public string ModifyTime { get; set; }
        public bool IsDirectory { get; set; }
        public string CreateTime { get; set; }
        /// <summary>
        /// Parent and Children are set independently, so keeping the two links consistent is up to
        /// whoever builds the tree.
        /// </summary>
        public FileInfoWrapper Parent { get; set; }
        public List<FileInfoWrapper> Children { get; set; }
    }

    public class FileDataWrapper
    {
        public long Size { get; set; }
        public string Path { get; set; }
        public byte[] Data { get; set; }

    }

    public interface IFileManagerService
    {
        List<FileInfoWrapper> GetChilds(int deviceHandle,string remotePath);

        int Create(int deviceHandle, string path);

        int Backup(int handle, string remotePath, string localFolder);

        int Delete(int deviceHandle, string path);

        int Update(int deviceHandle, string remotePath, string localPath);

        int Rename(int deviceHandle, string remote, string newName);

        FileInfoWrapper GetFileInfo(int deviceHandle, string remote);
        int GetFileSize(int deviceHandle, string remote);
        FileDataWrapper GetFileData(int deviceHandle, string remote);
    }
}
