namespace Agilent.SA.InstInterfaces {
    /// <summary>
    /// Bebop states
    /// 
    /// Bebop design with SOS is something like teletype machine. 
    /// Facad takes SetPram command if Mediator is not connected.
    /// SetPram command is the 'key typing'. If key stroke is typed faster than
    /// a character is embossed by the teletype machine, the key strokes
    /// are discarder since there is no buffer. In order to avoid this, 
    /// key typing inteval should be longer than the teletype machine operation
    /// which is emboss a character. 
    /// In our world, the 'key typing' accounts of mostly written directly
    /// in the sink method, which means no communication delay from the client
    /// . The 'teletype machine' is the actual measurement and data transfer
    /// to Mediator.
    /// The time difference can be compensated by 'incorrect state setting'.  
    /// Facade accepts SetPram call anytime, but Facade does not responds when Facade
    /// is in incorrect state to avoit 'separation'
    /// </summary>
    public enum BebopState {
        /// <summary>
        /// Waiting for Mediator to register
        /// </summary>
        SetMediator,

        /// <summary>
        /// Waiting for the Facade register.
        /// </summary>
        SetFacade,

        /// <summary>
        /// Ready to accept parameters, but not ready for measurement.
        /// </summary>
        Init,

        /// <summary>
        /// Receive Run request from the client, accepts only Abort
        /// </summary>
        StartGo,

        /// <summary>
        /// Measurement is finished successfuly (not abort)
        /// </summary>
        FinishGo,
    }
}
