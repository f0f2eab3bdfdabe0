using System.Linq;

namespace VALNEVIK.ARLive.Dynamic
{
    public static class CloneFactory
    {
        /// <summary>
        /// Creates a TSink and copies into it the properties declared on TTarget whose value on the source, found by
        /// name, is assignable. Collections are not copied: the sink keeps its own.
        /// </summary>
        public static TTarget Copy<TSource, TTarget, TSink>(TSource source) where TSink : TTarget
        {
            var sink = (TTarget)DynamicInstance.Create(typeof(TSink));
            foreach (var property in typeof(TTarget).GetProperties().Where(p => p.CanWrite))
            {
                var sourceProperty = typeof(TSource).GetProperty(property.Name) ?? source.GetType().GetProperty(property.Name);
                if (sourceProperty != null && property.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                {
                    property.SetValue(sink, sourceProperty.GetValue(source));
                }
            }

            return sink;
        }
    }
}
