namespace WorldBuilder.AssetManagment
{
    public enum AssetTypes
    {
        Object,
        Image,
        Audio,
        Video,
        Text,
        Skybox,
        Material
    }
}
