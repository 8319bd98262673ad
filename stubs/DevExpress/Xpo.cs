// Stands in for DevExpress XPO (DevExpress.Xpo, DevExpress.Xpo.DB), which the package registry does
// not serve: only the members CommonLib calls. A persistent class is the SQL Server table of its
// class name, with an identity column Oid and a column per persistent property (each public
// property with a public setter); the tables must exist, nothing here creates them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo.DB
{
    /// <summary>None: the data layer creates neither database nor tables.</summary>
    public enum AutoCreateOption { None }
}

namespace DevExpress.Xpo
{
    public interface IDataLayer
    {
        string ConnectionString { get; }
    }

    public static class XpoDefault
    {
        private class SqlDataLayer : IDataLayer
        {
            public SqlDataLayer(string connectionString) { ConnectionString = connectionString; }
            public string ConnectionString { get; }
        }

        public static IDataLayer DataLayer { get; set; }

        /// <summary>The default session works on DataLayer as it is set when the session is used.</summary>
        public static Session Session { get; } = new Session();

        public static IDataLayer GetDataLayer(string connectionString, AutoCreateOption autoCreateOption)
        {
            return new SqlDataLayer(connectionString);
        }
    }

    public class Session
    {
        private SqlConnection openConnection()
        {
            IDataLayer layer = XpoDefault.DataLayer;
            if (layer == null) throw new InvalidOperationException("XpoDefault.DataLayer is not set.");
            SqlConnection connection = new SqlConnection(layer.ConnectionString);
            connection.Open();
            return connection;
        }

        private static PropertyInfo[] getPersistentProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0).ToArray();
        }

        /// <summary>INSERT for an object without Oid (the identity becomes its Oid), else UPDATE.</summary>
        internal void Save(XPObject obj)
        {
            PropertyInfo[] props = getPersistentProperties(obj.GetType());
            using (SqlConnection connection = openConnection())
            using (SqlCommand cmd = connection.CreateCommand())
            {
                for (int i = 0; i < props.Length; i++)
                {
                    object value = props[i].GetValue(obj);
                    // A DateTime never set (MinValue) lies outside SQL Server's datetime: stored as NULL.
                    if (value == null || value is DateTime d && d == DateTime.MinValue) value = DBNull.Value;
                    SqlParameter parameter = cmd.Parameters.AddWithValue("@p" + i, value);
                    if (props[i].PropertyType == typeof(byte[])) parameter.SqlDbType = SqlDbType.VarBinary;
                }
                string table = "[" + obj.GetType().Name + "]";
                if (obj.Oid == 0)
                {
                    cmd.CommandText = "INSERT INTO " + table + " (" + string.Join(", ", props.Select(p => "[" + p.Name + "]"))
                        + ") VALUES (" + string.Join(", ", props.Select((p, i) => "@p" + i)) + "); SELECT CAST(SCOPE_IDENTITY() AS int)";
                    obj.Oid = (int)cmd.ExecuteScalar();
                }
                else
                {
                    cmd.CommandText = "UPDATE " + table + " SET " + string.Join(", ", props.Select((p, i) => "[" + p.Name + "] = @p" + i)) + " WHERE [Oid] = @oid";
                    cmd.Parameters.AddWithValue("@oid", obj.Oid);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        internal void Delete(XPObject obj)
        {
            using (SqlConnection connection = openConnection())
            using (SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM [" + obj.GetType().Name + "] WHERE [Oid] = @oid";
                cmd.Parameters.AddWithValue("@oid", obj.Oid);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Reads every row of T's table into an object of this session.</summary>
        internal List<T> Load<T>()
        {
            List<T> objects = new List<T>();
            PropertyInfo[] props = getPersistentProperties(typeof(T));
            using (SqlConnection connection = openConnection())
            using (SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM [" + typeof(T).Name + "]";
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        XPObject obj = (XPObject)Activator.CreateInstance(typeof(T), this);
                        obj.Oid = Convert.ToInt32(reader["Oid"]);
                        foreach (PropertyInfo p in props)
                        {
                            object value = reader[p.Name];
                            p.SetValue(obj, value is DBNull ? (p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null)
                                                            : Convert.ChangeType(value, p.PropertyType));
                        }
                        objects.Add((T)(object)obj);
                    }
                }
            }
            return objects;
        }
    }

    public class XPObject
    {
        private readonly Session session;

        public XPObject() : this(XpoDefault.Session) { }

        public XPObject(Session session) { this.session = session ?? XpoDefault.Session; }

        /// <summary>Identity key; 0 until the object is saved for the first time.</summary>
        public int Oid { get; internal set; }

        public void Save() { session.Save(this); }

        public void Delete() { session.Delete(this); }

        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue)) return false;
            propertyValueHolder = newValue;
            return true;
        }
    }

    internal interface IXPQuerySource
    {
        Expression Load();
    }

    /// <summary>
    /// LINQ over a persistent class: when the query runs, the rows of its table are read into
    /// objects and the query is answered by LINQ to objects.
    /// </summary>
    public class XPQuery<T> : IOrderedQueryable<T>, IXPQuerySource
    {
        private readonly Session session;

        public XPQuery(Session session)
        {
            this.session = session;
            Expression = Expression.Constant(this);
        }

        internal XPQuery(Expression expression) { Expression = expression; }

        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider => XPQueryProvider.Instance;

        public IEnumerator<T> GetEnumerator() => Provider.Execute<IEnumerable<T>>(Expression).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        Expression IXPQuerySource.Load() => Expression.Constant(session.Load<T>().AsQueryable(), typeof(IQueryable<T>));
    }

    internal class XPQueryProvider : ExpressionVisitor, IQueryProvider
    {
        internal static readonly XPQueryProvider Instance = new XPQueryProvider();

        // The rows of each XPQuery the expression starts from replace it.
        protected override Expression VisitConstant(ConstantExpression node)
        {
            return node.Value is IXPQuerySource source ? source.Load() : node;
        }

        private static IQueryProvider linqToObjects<S>() => new EnumerableQuery<S>(Enumerable.Empty<S>());

        public IQueryable<S> CreateQuery<S>(Expression expression) => new XPQuery<S>(expression);
        public IQueryable CreateQuery(Expression expression) => linqToObjects<object>().CreateQuery(Visit(expression));
        public S Execute<S>(Expression expression) => linqToObjects<S>().Execute<S>(Visit(expression));
        public object Execute(Expression expression) => linqToObjects<object>().Execute(Visit(expression));
    }
}
