// Stand-in for the outside HPF file-access SDK: the storage manager and the channel that a read
// request names, with the data source that points at one channel of an open file.
namespace DF
{
    public class DFStorageManager
    {
    }

    public class StorageManagerChannel
    {
        public StorageManagerChannel SourceChannel { get; set; }

        public StorageManagerCDS LocalChannelDataSource { get; set; }
    }

    public class StorageManagerCDS
    {
        public int FileManagerIndex { get; set; }

        public StorageManagerCDS(DFStorageManager storageManager, HPFInterface.HPFFileManager fileManager)
        {
        }
    }
}
