using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Extensions
{
    public static class EmployeePayEventExtensions
    {
        /// <summary>A copy of the pay event, which refers to the same employee payment.</summary>
        public static IEmployeePayEvent Copy(this IEmployeePayEvent payEvent)
        {
            return CloneFactory.Copy<IEmployeePayEvent, IEmployeePayEvent, IEmployeePayEvent>(payEvent);
        }
    }
}
