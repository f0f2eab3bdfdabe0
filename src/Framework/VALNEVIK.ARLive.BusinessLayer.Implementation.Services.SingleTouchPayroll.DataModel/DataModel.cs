using System.Collections.Generic;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll.DataModel
{
    /// <summary>The gateway's answer to a data validation or a readiness check: the errors by part of the payroll.</summary>
    public class StpPayrunDataValidationResponse
    {
        public ResponseData Data { get; set; }

        public class ResponseData
        {
            public ResponseAttributes Attributes { get; set; }
        }

        public class ResponseAttributes
        {
            public StpPayrunValidationErrorGroup BusinessErrors { get; set; }

            public StpPayrunValidationErrorGroup PayrunErrors { get; set; }

            public IEnumerable<StpPayrunValidationErrorGroup> EmployeeErrors { get; set; }
        }
    }

    public class StpPayrunValidationErrorGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public IEnumerable<StpPayrunValidationError> Errors { get; set; }
    }

    public class StpPayrunValidationError
    {
        public string ErrorCode { get; set; }

        public string Text { get; set; }

        public string Concept { get; set; }
    }

    /// <summary>A business as the gateway registered it; StpPhase is null while its registration is not complete.</summary>
    public class StpBusiness
    {
        public string StpPhase { get; set; }

        public bool IsPreviousBmsIdReady { get; set; }
    }

    public class StpPayRunStatusResponse
    {
        public string Status { get; set; }
    }

    public class StpDeclarerResponse
    {
        public bool IsAuthorisedDeclarer { get; set; }
    }
}
