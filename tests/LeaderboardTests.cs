using System.Net.Http;
using drarenix.Tools;

namespace drarenix.Tests;

public class LeaderboardTests
{
    [Fact]
    public async Task ScoresAreRankedBestFirstPerKey()
    {
        await using var standIn = await StandIn.StartAsync();
        var client = new LeaderboardClient(standIn.Url, standIn.ApiKey);

        // The first score on an empty board ranks 1.
        Assert.Equal(1, (await client.SubmitScoreAsync("level-1", "p1", "Ann", 500)).Rank);
        await client.SubmitScoreAsync("level-1", "p2", "Bob", 900);
        await client.SubmitScoreAsync("level-1", "p3", "Cid", 700);
        // A lower resubmission keeps Ann's best of 500, so she ranks 3rd behind 900 and 700. The
        // level-2 score never enters level-1's board.
        var again = await client.SubmitScoreAsync("level-1", "p1", "Ann", 100);
        Assert.Equal((3, 500L), (again.Rank, again.BestScore));
        await client.SubmitScoreAsync("level-2", "p4", "Dee", 9999);

        var board = await client.GetLeaderboardAsync("level-1");
        Assert.Equal("level-1", board.ScoreKey);
        Assert.Equal([(1, "p2", 900L), (2, "p3", 700L), (3, "p1", 500L)], board.Entries.Select(e => (e.Rank, e.PlayerId, e.Score)));
        // limit keeps only the top entries; a playerId filter returns just that player's row,
        // carrying its rank on the whole board.
        Assert.Equal(["p2", "p3"], (await client.GetLeaderboardAsync("level-1", limit: 2)).Entries.Select(e => e.PlayerId));
        var mine = Assert.Single((await client.GetLeaderboardAsync("level-1", playerId: "p1")).Entries);
        Assert.Equal((3, "Ann"), (mine.Rank, mine.DisplayName));

        // A blank score key, player id or name throws ArgumentException. The final count of three
        // shows that none of these submissions was recorded.
        await Assert.ThrowsAsync<ArgumentException>(() => client.SubmitScoreAsync(" ", "p1", "Ann", 1));
        await Assert.ThrowsAsync<ArgumentException>(() => client.SubmitScoreAsync("level-1", "", "Ann", 1));
        await Assert.ThrowsAsync<ArgumentException>(() => client.SubmitScoreAsync("level-1", "p1", "", 1));
        await Assert.ThrowsAsync<ArgumentException>(() => client.GetLeaderboardAsync(""));
        Assert.Equal(3, (await client.GetLeaderboardAsync("level-1")).Entries.Length);
    }

    [Fact]
    public async Task PlayerNamesAreClaimedAndFreedByMailedCode()
    {
        await using var standIn = await StandIn.StartAsync();
        var client = new LeaderboardClient(standIn.Url, standIn.ApiKey);

        Assert.Equal("verification_sent", (await client.ClaimPlayerNameAsync("p1", "Ace", "ann@example.test"))!.Status);
        Assert.Equal("invalid_code", (await client.VerifyPlayerNameEmailAsync("p1", "Ace", "000000x"))!.Status);
        Assert.Equal("claimed", (await client.VerifyPlayerNameEmailAsync("p1", "Ace", standIn.LastCode("ann@example.test")))!.Status);

        // Names compare case-insensitively, so "ace" collides with the claimed "Ace".
        Assert.Equal("name_taken", (await client.ClaimPlayerNameAsync("p2", "ace", "bob@example.test"))!.Status);
        Assert.Equal("not_owner", (await client.RequestDeletePlayerNameAsync("p2", "Ace"))!.Status);
        Assert.Equal("not_found", (await client.RequestDeletePlayerNameAsync("p1", "Nobody"))!.Status);

        Assert.Equal("verification_sent", (await client.RequestDeletePlayerNameAsync("p1", "Ace"))!.Status);
        Assert.Equal("deleted", (await client.VerifyDeletePlayerNameAsync("p1", "Ace", standIn.LastCode("ann@example.test")))!.Status);
        // After a verified delete the name can be claimed again. p1 then owns nothing to delete,
        // so its verify answers not_found.
        Assert.Equal("verification_sent", (await client.ClaimPlayerNameAsync("p2", "Ace", "bob@example.test"))!.Status);
        Assert.Equal("not_found", (await client.VerifyDeletePlayerNameAsync("p1", "Ace", "123456"))!.Status);
    }
}
