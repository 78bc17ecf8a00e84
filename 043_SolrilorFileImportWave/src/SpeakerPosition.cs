/* 
 * The following 18 enums are defining the position of the speaker in the audio.
*/
namespace Solrilor.FileImport.Wave
{
    /// <summary>
    /// Enum order is the channel order: the i-th interleaved channel is named after the i-th value,
    /// so the order must not change.
    /// </summary>
    public enum SpeakerPosition
    {
        Front_Left,
        Front_Right,
        Front_Center,
        Low_Frequency,
        Back_Left,
        Back_Right,
        Front_Left_Of_Center,
        Front_Right_Of_Center,
        Back_Center,
        Side_Left,
        Side_Right,
        Top_Center,
        Top_Front_Left,
        Top_Front_Center,
        Top_Front_Right,
        Top_Back_Left,
        Top_Back_Center,
        Top_Back_Right,
    }
}
