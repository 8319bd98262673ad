// Stands in for DevExpress DataAccess, which the package registry does not serve: only what
// CommonLib calls, the object data source its print lists convert into.
namespace DevExpress.DataAccess.ObjectBinding
{
    public class ObjectDataSource
    {
        public string Name { get; set; }

        /// <summary>The bound object, or its type while there is none.</summary>
        public object DataSource { get; set; }

        /// <summary>The member of DataSource that holds the rows.</summary>
        public string DataMember { get; set; }
    }
}
