namespace Example.Scenes
{
    // The web Rocket: the mobile Rocket's objects with a Startup that plays over the web client (HTTP and WebSocket).
    public static class Web_RocketScene
    {
        public static void Build()
        {
            Mobile_RocketScene.Game(true);
        }
    }
}
