/*
 * Holds eleven string constants and, per instance, a Support flag paired with a Detail of type
 * object. Because Detail is untyped, whoever reads it must cast it back to the type that was
 * stored in it.
 */
namespace ACME.Base
{
    public class Compatible
    {
        public const string UserSetAuxChannel = "user_set_aux";
        public const string MoreThan10Input = "more_than_10in";
        public const string MCU5868 = "mcu5868";
        public const string MCU5868_2 = "mcu5868*2";
        public const string Encrypt = "encrypt";
        public const string RawNoiseLevel = "noiselevel2";
        public const string VoltageSensor = "voltagesensor";
        public const string TemperatureSensor = "temperaturesensor";
        public const string ProtocolSuportOTGCharge = "otgcharge";
        public const string InputChannelPan = "inputchannelpan";
        public const string SourcePairScene = "sourcepairscene";

        public bool Support { get; set; }
        public object Detail { get; set; }
    }
}
