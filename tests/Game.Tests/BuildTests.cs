using Xunit;

namespace Game.Tests
{
    public class BuildTests
    {
        // Placeholder until the first job can run through the game's own classes.
        [Fact]
        public void GameAssemblyLoads()
        {
            Assert.Equal("Game", typeof(obrario.PellaNoSdk).Assembly.GetName().Name);
        }
    }
}
