/*
 * Builds the list of database indexes to create. Each container-registered IDefineIndexes type is
 * instantiated and its Define method is called with a typed IndexBuilder, which records the
 * columns. Each index is then copied onto the table of every container implementation of the
 * entity it names, and duplicates are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;
using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class IndexFactory
    {
        private readonly IContainer container;
        /// <summary>
        /// Only entity types assignable to this base are indexed, and definitions for other types
        /// are skipped.
        /// </summary>
        private readonly Type baseEntity;

        public IndexFactory(IContainer container, Type baseEntity)
        {
            this.container = container;
            this.baseEntity = baseEntity;
        }

        public IEnumerable<IndexDescriptor> GetIndexes()
        {
            // Two descriptors count as the same when the table name matches and the column names
            // match in the same order, so (A, B) and (B, A) stay distinct.
            return container.GetImplementationsOf(typeof(IDefineIndexes)).SelectMany(GetIndexesForDefinitionType)
                .Distinct(Compare.By<IndexDescriptor>((x, y) => x.TableName == y.TableName && x.Columns.SequenceEqual(y.Columns)));
        }

        /// <summary>
        /// A single definition type can implement IDefineIndexes for several entities, and each
        /// closed interface is handled on its own.
        /// </summary>
        private IEnumerable<IndexDescriptor> GetIndexesForDefinitionType(Type definitionType)
        {
            return definitionType.GetInterfaces().Where(
                    x => x.GetTypeInfo().IsGenericType && x.GetGenericTypeDefinition() == typeof(IDefineIndexes<>))
                .SelectMany(interfaceType =>
                {
                    var definedEntityType = interfaceType.GetGenericArguments()[0];
                    if (!baseEntity.IsAssignableFrom(definedEntityType))
                        return Enumerable.Empty<IndexDescriptor>();
                    // Activator.CreateInstance(Type) needs a public parameterless constructor on
                    // the definition type and throws otherwise. A new instance is made for each
                    // entity interface.
                    var obj = Activator.CreateInstance(definitionType);
                    var builder =
                        (IIndexBuilder)
                        Activator.CreateInstance(
                            typeof(IndexBuilder<>).MakeGenericType(new[] { definedEntityType }));
                    // Define is found by name on the closed interface and called through
                    // reflection, because the entity type is known only at run time.
                    interfaceType.GetMethod("Define", BindingFlags.Public | BindingFlags.Instance)
                        .Invoke(obj, new object[] { builder });
                    var indexDescriptors = builder.GetIndexes();
                    // The builder's table name is replaced. If an index is defined on entity X and
                    // the container reports implementations A and B, the result is two descriptors
                    // on tables A and B with the same columns.
                    var entityImplementations = container.GetImplementationsOf(definedEntityType);
                    return indexDescriptors.SelectMany(index => entityImplementations.Select(entityType =>
                        new IndexDescriptor
                        {
                            Columns = index.Columns,
                            TableName = TableHelpers.GetTableName(entityType)
                        }));
                });
        }

        public interface IIndexBuilder
        {
            IEnumerable<IndexDescriptor> GetIndexes();
        }

        public class IndexBuilder<T> : IIndexBuilder
        {
            private readonly List<IndexDescriptor> indexes = new List<IndexDescriptor>();

            /// <summary>
            /// Each call adds one index whose columns are the given expressions in order. Calls can
            /// be chained because the builder returns itself.
            /// </summary>
            public IndexBuilder<T> Index(params Expression<Func<T, object>>[] expressions)
            {
                indexes.Add(new IndexDescriptor
                {
                    TableName = TableHelpers.GetTableName(typeof(T)),
                    Columns =
                        expressions.EmptyIfNull().Select(x => x.Members().First().Member.Name).ToArray()
                });
                return this;
            }

            public IEnumerable<IndexDescriptor> GetIndexes()
            {
                return indexes;
            }
        }

        public class IndexDescriptor
        {
            public string TableName { get; set; }
            public string[] Columns { get; set; }
        }
    }
}
