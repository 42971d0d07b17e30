namespace ValsaTor.Helpers
{
    /// <summary>
    /// Enum definition for the different environments in which the ValsaTor can operate. 
    /// This enum helps in determining the context of the environment, allowing the application to adjust its behavior based on whether it is running in an on-premises environment, in the cloud, or an unknown environment. This can be crucial for configuring connections, managing resources, and ensuring that the application behaves appropriately in different deployment scenarios.
    /// </summary>
    public enum OperatingEnvironment
    {
        /// <summary>
        /// WorkingOnPrem is 0 and the default for an unset value, so an unset value reads as
        /// on-premises rather than UnknownEnvironment.
        /// </summary>
        WorkingOnPrem,
        WalkingInClouds,
        UnknownEnvironment
    }
}
