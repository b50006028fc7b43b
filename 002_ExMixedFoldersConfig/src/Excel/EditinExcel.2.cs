namespace ExMixedFoldersConfig.Excel
{
    internal partial class EditinExcel
    {
    }
}
