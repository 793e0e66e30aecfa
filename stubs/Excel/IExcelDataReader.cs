// Stand-in for the Excel reader 2.x API (namespace Excel): the reader interface that the engine reads sheets through.
using System.Data;

namespace Excel
{
    public interface IExcelDataReader : IDataReader
    {
        string Name { get; }
    }
}
