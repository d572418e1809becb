using Melvator.Types;

namespace Melvator.Struct
{
    /// <summary>
    /// 시설물 레이아웃 작업시 
    /// </summary>
    public class FacilityLandInfo
    {
        public FacilityLandInfo()
        {

        }

        public string ObjectId { get; set; }
        public string DataId { get; set; }
        public bool Rotate { get; set; }        // 가로세로
        public int Col { get; set; }            // 중력하단 좌표
        public int Row { get; set; }            // 중력하단 좌표
        /// <summary>
        /// 이전 좌표는 기존 배치되어 있던 위치의 좌표
        /// </summary>
        public int PrevCol { get; set; }
        /// <summary>
        /// With PrevCol, holds the position the facility had before this layout change, beside the
        /// new Col and Row.
        /// </summary>
        public int PrevRow { get; set; }
    }
}
