namespace DxQCKpcS1ajFYiLv0n
{
    internal sealed partial class I6iRN8m8SHtFuBXayn
    {
        internal sealed partial class lCahG59Y9oa7WoK0LOS
        {
        }
    }
}
