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
    }
}
