// Stand-in for SQL Server: an in-memory company-file database (tables by entity name, identity keys, transactions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    /// <summary>
    /// An open company file. Each table holds the rows of one entity type, keyed by its identity column <c>RecordId</c>.
    /// Rows are read from a JSON document (entity name → array of rows) when a table is first asked for.
    /// </summary>
    public class CompanyFile
    {
        private readonly Dictionary<string, JsonElement> pending = new Dictionary<string, JsonElement>();
        private Dictionary<string, List<EntityBase2>> tables = new Dictionary<string, List<EntityBase2>>();
        private Dictionary<string, List<EntityBase2>> snapshot;
        private int transactionDepth;

        public static CompanyFile Open(Stream json)
        {
            var file = new CompanyFile();
            using (var document = JsonDocument.Parse(json))
            {
                foreach (var table in document.RootElement.EnumerateObject())
                {
                    file.pending[table.Name] = table.Value.Clone();
                }
            }

            return file;
        }

        /// <summary>Opens a fresh copy of the sample company file.</summary>
        public static CompanyFile OpenSample()
        {
            return Open(typeof(CompanyFile).Assembly.GetManifestResourceStream("SampleCompanyFile.json"));
        }

        public bool InTransaction
        {
            get { return this.transactionDepth > 0; }
        }

        public IEnumerable<TEntity> Table<TEntity>() where TEntity : EntityBase2
        {
            return this.Rows(typeof(TEntity)).Cast<TEntity>().ToList();
        }

        public void Save(EntityBase2 entity)
        {
            var rows = this.Rows(entity.GetType());
            var key = KeyOf(entity.GetType());
            if (entity.IsNew)
            {
                if ((int)key.GetValue(entity) == 0)
                {
                    // A new row with RecordId 0 gets the table's highest key plus one (keys 1, 2
                    // and 5 give 6; an empty table gives 1). Deleting the highest row therefore
                    // lets its key be handed out again, unlike a SQL Server identity column, which
                    // does not reuse values.
                    key.SetValue(entity, rows.Select(r => (int)key.GetValue(r)).DefaultIfEmpty(0).Max() + 1);
                }

                // The table keeps this very object, and Table hands out the same objects. Changing
                // one later therefore alters the stored row with no save or transaction, unlike a
                // database.
                rows.Add(entity);
                entity.IsNew = false;
                return;
            }

            var index = rows.FindIndex(r => Equals(key.GetValue(r), key.GetValue(entity)));
            if (index < 0)
            {
                throw new InvalidOperationException(entity.LLBLGenProEntityName + " " + key.GetValue(entity) + " is not in the company file");
            }

            rows[index] = entity;
        }

        public bool Delete(EntityBase2 entity)
        {
            var key = KeyOf(entity.GetType());
            return this.Rows(entity.GetType()).RemoveAll(r => Equals(key.GetValue(r), key.GetValue(entity))) > 0;
        }

        public void BeginTransaction()
        {
            if (this.transactionDepth++ == 0)
            {
                this.snapshot = this.tables.ToDictionary(t => t.Key, t => t.Value.Select(r => r.CloneRow()).ToList());
            }
        }

        public void Commit()
        {
            if (--this.transactionDepth == 0)
            {
                this.snapshot = null;
            }
        }

        public void Rollback()
        {
            this.transactionDepth = 0;
            if (this.snapshot != null)
            {
                this.tables = this.snapshot;
                this.snapshot = null;
            }
        }

        private List<EntityBase2> Rows(Type entityType)
        {
            if (!this.tables.TryGetValue(entityType.Name, out var rows))
            {
                rows = new List<EntityBase2>();
                if (this.pending.TryGetValue(entityType.Name, out var json))
                {
                    foreach (var element in json.EnumerateArray())
                    {
                        var row = (EntityBase2)element.Deserialize(entityType);
                        row.IsNew = false;
                        rows.Add(row);
                    }
                }

                this.tables[entityType.Name] = rows;
            }

            return rows;
        }

        private static PropertyInfo KeyOf(Type entityType)
        {
            return entityType.GetProperty("RecordId") ?? throw new InvalidOperationException(entityType.Name + " has no RecordId");
        }

        /// <summary>Sets the changed fields of values on every row of its table that the filter matches; returns the number of rows.</summary>
        public int UpdateEntitiesDirectly(EntityBase2 values, IRelationPredicateBucket filter)
        {
            var rows = this.Rows(values.GetType()).Where(r => filter.PredicateExpression.Matches(r)).ToList();
            foreach (var field in values.changedFields)
            {
                var property = values.GetType().GetProperty(field);
                rows.ForEach(r => property.SetValue(r, property.GetValue(values)));
            }

            return rows.Count;
        }
    }
}
