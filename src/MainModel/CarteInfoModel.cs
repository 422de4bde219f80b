namespace Solredex.CC.MainModel
{
    /// <summary>
    /// info.db 中的一行：名片ID与序列化后的 UserInfoModel
    /// </summary>
    public class CarteInfoModel
    {
        public int CarteID { get; set; }

        public byte[] Carte { get; set; }
    }
}
