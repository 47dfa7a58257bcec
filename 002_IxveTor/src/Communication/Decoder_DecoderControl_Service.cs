namespace IxveTor.Communication
{
    /// <summary>
    /// Service actions of a decoder's control group.
    /// </summary>
    public class Decoder_DecoderControl_Service
    {
        /// <summary>
        /// Range sensor adjustments run by Controller_DEC_Control.ACC; each value is its action
        /// byte.
        /// </summary>
        public static class AdjustmentMode
        {
            public const int Offset = 0;
            public const int Crosstalk = 1;
        }
    }
}
