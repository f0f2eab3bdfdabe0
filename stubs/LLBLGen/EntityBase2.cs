// Stand-in for the LLBLGen Pro runtime (SD.LLBLGen.Pro.ORMSupportClasses): the entity base members that the project calls.
namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    public interface IEntity2
    {
        string LLBLGenProEntityName { get; }

        bool IsNew { get; set; }
    }

    public abstract class EntityBase2 : IEntity2
    {
        public virtual string LLBLGenProEntityName
        {
            get { return this.GetType().Name; }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public bool IsNew { get; set; } = true;

        internal EntityBase2 CloneRow()
        {
            return (EntityBase2)this.MemberwiseClone();
        }

        internal readonly System.Collections.Generic.HashSet<string> changedFields = new System.Collections.Generic.HashSet<string>();

        /// <summary>Sets a field and marks it changed, so that an update directly writes it.</summary>
        public void SetNewFieldValue(string fieldName, object value)
        {
            this.GetType().GetProperty(fieldName).SetValue(this, value);
            this.changedFields.Add(fieldName);
        }
    }
}
