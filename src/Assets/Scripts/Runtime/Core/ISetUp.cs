// 씬 초기화 컴포넌트가 호출하는 초기화 인터페이스
public interface IGameSetUp
{
    void SetUp();
}

public interface IDBSetUp
{
    void SetUp();
}
