/// <summary>
/// Диалог установки имени диска фильма или видеозаписи.
/// </summary>
class SetDiskName: SetNextName
{
    public SetDiskName(): base("DiskName") {}
}
