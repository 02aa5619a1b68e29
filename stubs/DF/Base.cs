// Stand-in for the outside HPF file-access SDK: the file types its file managers open.
namespace Base
{
    public enum EMMFileType
    {
        HPF
    }
}
