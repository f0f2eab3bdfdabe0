/*
 * Describes a schedule row as returned by ScheduleQueryRepository, grouped there by TemplateId.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.ARLive.Projections
{
    public interface IScheduleProjection
    {
        int Id { get; }

        int TemplateId { get; }

        ActionType ActionType { get; }

        ScheduleType ScheduleType { get; }
    }
}
