/*
 * Names five physics stages; with no explicit values, they take 0 through 4 in declaration order.
 */
namespace Agilent.SA.InstInterfaces {
    public enum PhysicsState {
        PreviewSettings,
        PreviewSettingsComplete,
        Process,
        Complete,
        NewData,
    }
}
