/*
 * Registers the LightningChart deployment key with the charting library once per process, using a
 * static flag to skip later calls.
 */
namespace DraroVia.Client.Chart
{
    static class ChartLicense
    {
        static bool m_IsLicenseDeployed;

        public static void DeployLicense()
        {
            if (!m_IsLicenseDeployed)
            {
                Arction.Wpf.SemibindableCharting.LightningChartUltimate.SetDeploymentKey("YOUR_DEPLOYMENT_KEY");
                m_IsLicenseDeployed = true;
            }
        }
    }
}
