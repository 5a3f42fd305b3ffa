namespace GARTATRO.Enums
{
    /// <summary>tsysPackageStepConditionTypes.ConditionTypeID of a deployment step's condition.</summary>
    public enum DeploymentConditionType
    {
        Registry = 1
    }
}
