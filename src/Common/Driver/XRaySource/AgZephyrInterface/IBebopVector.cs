/*
 * Exposes a vector's raw elements as an untyped Array, together with its type as text.
 */
using System;

namespace Agilent.SA.InstInterfaces {
    public interface IBebopVector {
        Array InnerData { get; }
        String VectorType { get; }
    }
}
