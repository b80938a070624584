// Shows the resolved screen (SpriteBatch texture, sampler s0) through a round scope centred on
// Position (screen pixels); outside the scope the screen is dark.
float2 Position;

sampler ScreenSampler : register(s0);

float4 ScopePS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float2 pixel = texCoord * float2(1280, 720);
    float inside = 1 - smoothstep(200, 210, distance(pixel, Position));
    return tex2D(ScreenSampler, texCoord) * color * float4(inside.xxx, 1);
}

technique Scope
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 ScopePS();
    }
}
