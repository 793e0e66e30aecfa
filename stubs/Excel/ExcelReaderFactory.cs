// Stand-in for the Excel reader 2.x API (namespace Excel): hands each call on to ExcelDataReader 3.6.0.
using System.IO;
using System.Text;

namespace Excel
{
    public enum ReadOption
    {
        Strict,
        Loose
    }

    public static class ExcelReaderFactory
    {
        static ExcelReaderFactory()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelReaderAdapter(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }

        public static IExcelDataReader CreateBinaryReader(Stream fileStream, ReadOption option)
        {
            return CreateBinaryReader(fileStream);
        }
    }
}
