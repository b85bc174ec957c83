namespace Agilent.SA.InstInterfaces {
    /// <summary>
    /// OnIdle is first, so a default-initialized value starts idle. Reordering would change that
    /// starting state.
    /// </summary>
    public enum StateMachineState {
        // Initial state.  Waiting for commands.
        OnIdle,    
    
        // Hardware setting period.  Receiving states.
        OnSetup,    

        // Accquiring data and waiting for the end of a measurement
        OnAcquisition,

        // Measurement is finished and data is fetched, processing measured data.
        OnProcessResult,

        // Aborted
        OnAbort,
    }
}
