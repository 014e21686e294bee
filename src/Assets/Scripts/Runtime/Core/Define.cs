// 게임 전역에서 쓰는 열거형 모음
// 다섯 칸 배열의 인덱스는 어디서나 같은 순서 (능력치 i, 알 i, 재화 i, 카테고리 i)

public enum GameState { StartScene, Lobby, Rhythm, Nurture }

public enum LanguageType { Korean, English, Japan, ZHCN, ZHTW }

public enum StageCategoryType { Blue, Red, White, Black, Yellow }

// 0: Unlocked, 1: Locked
public enum StageLockType { Unlocked, Locked }

public enum SongDifficulty { Easy, Normal, Boss }

public enum NoteKey { D, F, J, K, None }

// Normal 은 Short 와 같은 값
public enum NoteType { None, Short, Long, Normal = Short }

public enum JudgeType { Perfect, Great, Good, Bad, Miss, UnTargetable }

public enum MiniGameType { Breath, Warmth, Singing, Reading, Blessing }

public enum MiniGameGrade { None, Miss, Good, Great, Perfect }

// 보상 인덱스 순서 (가장 낮은 랭크부터)
public enum MiniGameRank { D, C, B, A, S }

public enum NurtureType { None = -1, Life, Passion, Emotion, Wisdom, Blessing }

// 0:생명 1:열정 2:감성 3:지혜 4:축복
public enum NurtureStatType { Life, Passion, Emotion, Wisdom, Blessing }

public enum HatchRank { Egg, Normal, Special, Myth }

public enum CurrencyType { Blue, Red, White, Black, Yellow }

public enum RewardType { Egg, Flower }

public enum RewardItemType { Blue, Red, White, Black, Yellow }
