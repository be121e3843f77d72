namespace Example.Scenes
{
    // The web Rocket: the mobile Rocket's objects; the web build's settings (WebClient) make Startup play over HTTP and WebSocket.
    public static class Web_RocketScene
    {
        public static void Build()
        {
            Mobile_RocketScene.Game("WebClientSettings.json");
        }
    }
}
